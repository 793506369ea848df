using Evveto.FrameWork.Aplicacion;
using Evveto.FrameWork.Entidad;
using System;
using System.IO;

namespace Evveto.FrameWork.Ejemplos
{
    /// <summary>
    /// Guarda la conexión dada en el archivo de conexión de la biblioteca, la aplica a los adaptadores
    /// y presenta las bases de datos del servidor.
    /// Uso: ListarBasesDeDatos servidor usuario clave baseDeDatos
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Uso: ListarBasesDeDatos servidor usuario clave baseDeDatos");
                return 2;
            }

            string directorioRecurso = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recursos");
            Directory.CreateDirectory(directorioRecurso);
            try
            {
                using (ConexionGestor gestor = new ConexionGestor())
                {
                    gestor.crearXML(new Conexion(args[0], args[3], args[1], args[2], false, false), Path.Combine(directorioRecurso, "Conexion.config"));
                    gestor.ActualizarStringConexion();
                    foreach (string baseDeDatos in gestor.ObtenerListaBaseDeDatos())
                    {
                        Console.WriteLine(baseDeDatos);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
