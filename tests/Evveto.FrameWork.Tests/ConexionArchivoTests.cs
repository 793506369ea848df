/*
 * Round-trips the connection settings file through ConexionGestor: a Conexion is written as XML
 * under Recursos next to the test binaries, then read back with CargarConfiguracionDb, which
 * either returns true or throws an Exception whose message names the first problem found. The
 * tests share that single file path, so each one writes the file it needs before loading. The
 * missing-file case deletes the whole Recursos folder, which is why anything that writes recreates
 * the folder first.
 */
using Evveto.FrameWork.Aplicacion;
using Evveto.FrameWork.BaseDeDatos;
using Evveto.FrameWork.Entidad;
using Evveto.FrameWork.Utilidad;
using System;
using System.IO;
using Xunit;

namespace Evveto.FrameWork.Tests
{
    public class ConexionArchivoTests
    {
        /// <summary>
        /// Single shared path under the test output folder, overwritten by each test.
        /// </summary>
        public static readonly string Archivo = Path.Combine(AppContext.BaseDirectory, "Recursos", "Conexion.config");

        /// <summary>
        /// Recreates the folder because the missing-file test may have deleted it, then writes the
        /// given settings as the current file.
        /// </summary>
        internal static void Guardar(Conexion conexion)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Archivo));
            using (ConexionGestor gestor = new ConexionGestor())
            {
                gestor.crearXML(conexion, Archivo);
            }
        }

        [Fact]
        public void GuardaYCargaElArchivo_ComoIConexion()
        {
            using (IConexion gestor = new ConexionGestor())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Archivo));
                // The password holds the XML-special characters & and <, so the asserts check they
                // survive writing and reading back unchanged.
                gestor.crearXML(new Conexion("127.0.0.1,1433", "Ventas", "sa", "Cla&ve<2026", false, true), Archivo);

                Assert.True(gestor.CargarConfiguracionDb());
                Assert.Equal("127.0.0.1,1433", gestor.ServidorDeBaseDeDatos);
                Assert.Equal("Ventas", gestor.NombreBaseDeDatos);
                Assert.Equal("sa", gestor.UsuarioBaseDeDatos);
                Assert.Equal("Cla&ve<2026", gestor.ClaveBaseDeDatos);
                // The sixth constructor argument comes back as SeguridadAuditoria, while the fifth
                // comes back as seguridadIntegrada.
                Assert.True(gestor.SeguridadAuditoria);
                Conexion conexion = gestor.ObtenerConexion();
                Assert.Equal("127.0.0.1,1433", conexion.servidor);
                Assert.Equal("Ventas", conexion.baseDeDatos);
                Assert.Equal("sa", conexion.usuario);
                Assert.Equal("Cla&ve<2026", conexion.password);
                Assert.False(conexion.seguridadIntegrada);
            }
        }

        [Fact]
        public void SinArchivo_EscribeUnoEnBlancoYPideConfigurar()
        {
            if (Directory.Exists(Path.GetDirectoryName(Archivo)))
            {
                Directory.Delete(Path.GetDirectoryName(Archivo), true);
            }

            // With no file, the first load throws the configure message and leaves a blank file
            // behind.
            Exception ex = Assert.Throws<Exception>(() => new ConexionGestor().CargarConfiguracionDb());

            Assert.Equal("Debe de configurar la conexión a la base de datos", ex.Message);
            Assert.True(File.Exists(Archivo));
            // A second load then reads the blank file and fails on the server field.
            Assert.Equal(Mensajes.ARCHIVO_CONEXION_SERVIDOR, Assert.Throws<Exception>(() => new ConexionGestor().CargarConfiguracionDb()).Message);
        }

        [Fact]
        public void CampoEnBlancoOArchivoQueNoEsXml()
        {
            // Integrated security is off here, so an empty user fails with the user message.
            Guardar(new Conexion("127.0.0.1,1433", "Ventas", "", "Clave.2026", false, false));
            Assert.Equal(Mensajes.ARCHIVO_CONEXION_USUARIO, Assert.Throws<Exception>(() => new ConexionGestor().CargarConfiguracionDb()).Message);
            // Con seguridad integrada, el usuario y la clave pueden quedar en blanco.
            Guardar(new Conexion("127.0.0.1,1433", "Ventas", "", "", true, false));
            Assert.True(new ConexionGestor().CargarConfiguracionDb());

            // Content that is not XML fails with the format message rather than a field message.
            File.WriteAllText(Archivo, "esto no es XML");
            Assert.Equal(Mensajes.ARCHIVO_CONEXION_FORMATO, Assert.Throws<Exception>(() => new ConexionGestor().CargarConfiguracionDb()).Message);
        }
    }
}
