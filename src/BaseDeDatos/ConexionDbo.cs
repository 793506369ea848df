/*
 * Reads, checks and writes a connection configuration kept as XML in Recursos/Conexion.config
 * under the application folder, and talks to SQL Server to list servers and databases and to test
 * whether a database exists. CargarConfiguracionDb fills the private fields that the public
 * properties expose; until it succeeds they hold their defaults. Connections are built either from
 * the inherited conexionString or, for a caller-supplied Conexion, from conexionStringTemporal.
 * Most failures are rewrapped into a plain Exception that keeps the original as inner exception,
 * with SQL errors also tagged through HelpLink.
 */
using Evveto.FrameWork.Entidad;
using Evveto.FrameWork.Utilidad;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Evveto.FrameWork.BaseDeDatos
{
    public class ConexionDbo : BaseDbo
    {
        /// <summary>
        /// Backing fields for the properties below; set only by CargarConfiguracionDb or the
        /// property setters.
        /// </summary>
        string nombreBaseDeDatosXml;
        string servidorBaseDeDatosXml;
        string usuarioBaseDeDatosXml;
        string claveBaseDeDatosXml;
        bool seguridadIntegradaXml;
        bool seguridadAuditoriaXml;
        /// <summary>
        /// Static, so the path is fixed once per process; BaseDirectory normally ends with a
        /// separator, which places Recursos inside the application folder.
        /// </summary>
        static string directorioRecurso = AppDomain.CurrentDomain.BaseDirectory + "Recursos";
        static string archivoDeConfiguracion = "Conexion.config";
        /// <summary>
        /// Full path of the configuration file that CargarConfiguracionDb reads and, when absent,
        /// creates.
        /// </summary>
        static string nombreArchivo = string.Format("{0}/{1}", directorioRecurso, archivoDeConfiguracion);
        private const string key = "PLACEHOLDER_KEY";
        #region "Propiedades"

        public string UsuarioBaseDeDatos
        {
            get { return usuarioBaseDeDatosXml; }
            set { usuarioBaseDeDatosXml = value; }
        }

        public string ClaveBaseDeDatos
        {
            get { return claveBaseDeDatosXml; }
            set { claveBaseDeDatosXml = value; }
        }

        public string NombreBaseDeDatos
        {
            get { return nombreBaseDeDatosXml; }
            set { nombreBaseDeDatosXml = value; }
        }

        public string ServidorDeBaseDeDatos
        {
            get { return servidorBaseDeDatosXml; }
            set { servidorBaseDeDatosXml = value; }
        }

        public bool SeguridadIntegrada
        {
            get { return seguridadIntegradaXml; }
            set { seguridadIntegradaXml = value; }
        }

        public bool SeguridadAuditoria
        {
            get { return seguridadAuditoriaXml; }
            set { seguridadAuditoriaXml = value; }
        }

        #endregion
        #region "Métodos."
        public List<string> ObtenerListaServidores()
        {
            List<string> lista = new List<string>();
            try
            {
   
                // Results depend on which instances answer the network enumeration, so the list
                // can be empty or differ between calls.
                var dtServidoresSQL = SqlDataSourceEnumerator.Instance.GetDataSources();

                foreach (System.Data.DataRow row in dtServidoresSQL.Rows)
                {
                    // Joins server and instance with a backslash and trims a trailing one, so a
                    // default instance shows as the server name alone: ServerName PC1 with an
                    // empty InstanceName gives PC1\ and then PC1, while InstanceName INST1 gives
                    // PC1\INST1.
                    lista.Add((Convert.ToString(row["ServerName"]).Trim() + "\\" + Convert.ToString(row["InstanceName"]).Trim()).TrimEnd('\\'));
                }

                return lista;    
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds a connection string from the given Conexion alone, ignoring the stored
        /// configuration; SQL logins put user and password into the string, while integrated
        /// security uses the process's Windows identity and leaves them out.
        /// </summary>
        public string conexionStringTemporal(Conexion conexion)
        {
            SqlConnectionStringBuilder conexionSQL = new SqlConnectionStringBuilder();
            if (!conexion.seguridadIntegrada)
            {
                // With PersistSecurityInfo the password stays in SqlConnection.ConnectionString
                // after Open; Encrypt is set off only in this branch, while the integrated branch
                // keeps the builder default.
                conexionSQL.PersistSecurityInfo = true;
                conexionSQL.Encrypt = false;
                conexionSQL.DataSource = conexion.servidor;
                conexionSQL.InitialCatalog = conexion.baseDeDatos;
                conexionSQL.UserID = conexion.usuario;
                conexionSQL.Password = conexion.password;
            }
            else
            {
                conexionSQL.IntegratedSecurity = true;
                conexionSQL.DataSource = conexion.servidor;
                conexionSQL.InitialCatalog = conexion.baseDeDatos;
            }

            return conexionSQL.ConnectionString;
        }

        /// <summary>
        /// Lists every database name on the server named by the inherited conexionString, sorted by
        /// name and kept as stored.
        /// </summary>
        public List<string> ObtenerListaBaseDeDatos()
        {

            List<string> lista = new List<string>();
            // sysdatabases is the SQL Server compatibility view of the database catalogue, one row
            // per database.
            string query = "SELECT * FROM sysdatabases ORDER BY NAME";
            try
            {
                using (SqlConnection conexion = new SqlConnection(conexionString))
                {
                    conexion.Open();
                    SqlCommand command = new SqlCommand(query, conexion);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        lista.Add(ReaderToString(reader, "name"));
                    }
                }
                return lista;
            }
            catch (System.InvalidOperationException ex)
            {
                // Each catch tags the original exception's HelpLink with SQL_CONECT and rethrows
                // it as the inner exception of a new Exception with the same message, so callers
                // can read the code from InnerException.HelpLink.
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
            catch (System.ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }

        }

        /// <summary>
        /// Same query as the overload above but against a connection string built from the given
        /// Conexion, and names come back upper-cased; this overload has no general catch, so other
        /// exception types pass through unwrapped.
        /// </summary>
        public List<string> ObtenerListaBaseDeDatos(Conexion conexion)
        {
            List<string> lista = new List<string>();
            string query = "SELECT * FROM sysdatabases ORDER BY NAME";
            try
            {
                using (SqlConnection connection = new SqlConnection(conexionStringTemporal(conexion)))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(query, connection);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        lista.Add(ReaderToString(reader, "name").ToUpper());
                    }
                }
                return lista;
            }
            catch (System.InvalidOperationException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
            catch (System.ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(ex.Message, ex);
            }
        }

        public bool ValidarConexion(Conexion conexion)
        {
            string query = "select * FROM sysdatabases where name = @nombre";

            string baseDeDatosBackup = conexion.baseDeDatos;
            // Mutates the caller's object for the duration of the call; the finally block restores
            // the value on every path, including exceptions.
            conexion.baseDeDatos = "master";
            try
            {
                using (SqlConnection connection = new SqlConnection(conexionStringTemporal(conexion)))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(query, connection);
                    // A null database name is sent as an empty string, which matches no row and
                    // yields false.
                    command.Parameters.AddWithValue("@nombre", baseDeDatosBackup ?? string.Empty);
                    SqlDataReader reader = command.ExecuteReader();
                    return reader.HasRows;
                }

            }
            catch (System.InvalidOperationException ex)
            {
                // Every connection problem surfaces as SQL_NO_CONEXION, with the original, tagged
                // with SQL_CONECT, as inner exception.
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(Mensajes.SQL_NO_CONEXION, ex);
            }
            catch (System.ArgumentException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(Mensajes.SQL_NO_CONEXION, ex);
            }
            catch (SqlException ex)
            {
                ex.HelpLink = Mensajes.SQL_CONECT;
                throw new Exception(Mensajes.SQL_NO_CONEXION, ex);
            }
            finally
            {
                conexion.baseDeDatos = baseDeDatosBackup;
            }
        }

        /// <summary>
        /// Checks the elements in a fixed order and throws the first matching ARCHIVO_CONEXION
        /// message; it never returns false. Blank means empty after Trim; a missing element makes
        /// Item(0) null and the access throws NullReferenceException. Usuario and Clave are
        /// required only when SeguridadIntegrada is false.
        /// </summary>
        private bool ValidarValoresXml(XmlDocument doc)
        {

            if (doc.GetElementsByTagName("NombreServidor").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_SERVIDOR);
            }
            if (doc.GetElementsByTagName("SeguridadIntegrada").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_FORMATO);
            }
            // Convert.ToBoolean accepts True or False in any letter case; any other text throws
            // FormatException, which CargarConfiguracionDb turns into ARCHIVO_CONEXION_FORMATO.
            bool seguridadIntegrada = Convert.ToBoolean(doc.GetElementsByTagName("SeguridadIntegrada").Item(0).InnerXml);
            if (!seguridadIntegrada && doc.GetElementsByTagName("Usuario").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_USUARIO);
            }
            if (!seguridadIntegrada && doc.GetElementsByTagName("Clave").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_CLAVE);
            }
            if (doc.GetElementsByTagName("NombreBaseDeDatos").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_DATABASES);
            }
            if (doc.GetElementsByTagName("SeguridadAuditoria").Item(0).InnerXml.Trim().Equals(""))
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_FORMATO);
            }

            return true;
        }

        /// <summary>
        /// Must run before the properties hold configuration values; returns true after filling all
        /// six fields, and every failure is an exception.
        /// </summary>
        public bool CargarConfiguracionDb()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs or
                // entities referenced from the file.
                doc.XmlResolver = null;

                if (!Directory.Exists(directorioRecurso))
                {
                    Directory.CreateDirectory(directorioRecurso);
                }

                // First run: writes a template with empty values and both flags false, then stops
                // with an exception; the next call finds the template and fails validation at
                // NombreServidor until it is filled in.
                if (!System.IO.File.Exists(nombreArchivo))
                {
                    crearXML(new Conexion(), nombreArchivo);
                    throw new Exception("Debe de configurar la conexión a la base de datos");
                }

                doc.Load(nombreArchivo);

                if (!ValidarValoresXml(doc)) { return false; }

                // Text values use InnerText, so escaped characters such as &amp; come back
                // decoded; the two flags were already checked by ValidarValoresXml.
                usuarioBaseDeDatosXml = doc.GetElementsByTagName("Usuario").Item(0).InnerText;
                claveBaseDeDatosXml = doc.GetElementsByTagName("Clave").Item(0).InnerText;
                servidorBaseDeDatosXml = doc.GetElementsByTagName("NombreServidor").Item(0).InnerText;
                nombreBaseDeDatosXml = doc.GetElementsByTagName("NombreBaseDeDatos").Item(0).InnerText;
                seguridadIntegradaXml = Convert.ToBoolean(doc.GetElementsByTagName("SeguridadIntegrada").Item(0).InnerXml);
                seguridadAuditoriaXml = Convert.ToBoolean(doc.GetElementsByTagName("SeguridadAuditoria").Item(0).InnerXml);
                return true;
            }
            catch (XmlException ex)
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_FORMATO, ex);
            }
            catch (System.ArgumentException ex)
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_FORMATO, ex);
            }
            catch (FormatException ex)
            {
                throw new Exception(Mensajes.ARCHIVO_CONEXION_FORMATO, ex);
            }
            catch (Exception ex)
            {
                // Passes on the missing-file exception above and any NullReferenceException from
                // missing elements, without the ARCHIVO_CONEXION_FORMATO message.
                throw ex;
            }
        }

        /// <summary>
        /// Writes a configuracion root holding one connectionStrings element with the six values in
        /// the order ValidarValoresXml reads them; Save replaces any file at ruta. XElement writes
        /// the flags as true or false, which Convert.ToBoolean reads back.
        /// </summary>
        public void crearXML(Conexion conexion, string ruta)
        {
            try
            {

                XDocument xDoc = new XDocument(
                new XDeclaration("1.0", "utf-8", null));

                XElement root = new XElement("configuracion");

                XElement connectionStrings = new XElement("connectionStrings");
                connectionStrings.Add(new XElement("NombreServidor", conexion.servidor));
                connectionStrings.Add(new XElement("SeguridadIntegrada", conexion.seguridadIntegrada));
                connectionStrings.Add(new XElement("Usuario",conexion.usuario));
                connectionStrings.Add(new XElement("Clave", conexion.password));
                connectionStrings.Add(new XElement("NombreBaseDeDatos", conexion.baseDeDatos));
                connectionStrings.Add(new XElement("SeguridadAuditoria", conexion.seguridadAuditoria));

                root.Add(connectionStrings);
                xDoc.Add(root);
                xDoc.Save(ruta);
            }
            catch (XmlException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        #endregion
    }
}
