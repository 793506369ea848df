/*
 * Appends timestamped entries to one text file per day under Log in the application folder,
 * creating the folder and file as needed. The three Generar overloads only format the entry text
 * and pass it to CrearArchivoLog, which adds the date line and picks the file, while
 * GuardarArchivoTxt does the writing. Write failures come back as an Exception wrapping the
 * original rather than as a false result.
 */
using Microsoft.Data.SqlClient;
using System;
using System.IO;

namespace Evveto.FrameWork.Utilidad
{
    public class Log
    {

        private static bool CrearArchivoLog(string mensaje)
        {
            
            string directorio = AppDomain.CurrentDomain.BaseDirectory + "Log";

            if (!Directory.Exists(directorio))
            {
                Directory.CreateDirectory(directorio);
            }

            // Entry layout: a Fecha line with the local time in the current culture's format, then
            // the message; the file name carries the day as ddMMyyyy, so one day's entries share a
            // file.
            string resultado = string.Format("Fecha: {0}{1}{2}", DateTime.Now, Environment.NewLine, mensaje);

            string fecha = DateTime.Now.ToString("ddMMyyyy");

            return GuardarArchivoTxt(string.Format("{0}/{1}_{2}.txt", directorio, "Log", fecha), resultado);
        }

        private static bool GuardarArchivoTxt(string direccion, string texto)
        {
            try
            {

                // CreateText starts a new file and AppendText adds to an existing one; each call
                // opens and closes the file, so every entry is flushed as it is written.
                bool arch = File.Exists(direccion);
                StreamWriter streamWriter;
                if (!arch)
                {

                    streamWriter = File.CreateText(direccion);
                }
                else
                {
                    streamWriter = File.AppendText(direccion);
                }
                streamWriter.WriteLine(texto);
                streamWriter.Close();
                streamWriter = null;
                // Resets attributes such as read-only or hidden to Normal after each write.
                File.SetAttributes(direccion, FileAttributes.Normal);
                return true;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// The SQL variant also records the server error number and the failing command text.
        /// </summary>
        public static bool Generar(SqlException excepcion, string comandoSql)
        {
            string resultado = "Mensaje: " + excepcion.Message + Environment.NewLine +
                "Error No. : " + excepcion.Number + Environment.NewLine +
                "Metodo: " + Environment.NewLine + excepcion.StackTrace + Environment.NewLine +
                "Comando Sql: " + comandoSql;


            return CrearArchivoLog(resultado);
        }

        public static bool Generar(Exception excepcion, string nota="")
        {
            string resultado = "Mensaje: " + nota + Environment.NewLine +
                "Metodo: " + Environment.NewLine + excepcion.StackTrace + Environment.NewLine +
                "Nota: " + excepcion.Message;

            return CrearArchivoLog(resultado);
        }

        public static bool Generar(string mesaje="")
        {
            string resultado = string.Format("Mensaje: {0}{1}", mesaje, Environment.NewLine);

            return CrearArchivoLog(resultado);
        }

    }
}
