/*
 * Shared message texts and codes used in exceptions. Most ID messages carry the same sentence
 * after their ID prefix, so the prefix is what tells the failures apart; SQL_CONECT is what
 * ConexionDbo sets as HelpLink, and SQL_CAMPO_NO_EXISTE is a format string taking a field name in
 * {0}.
 */
namespace Evveto.FrameWork.Utilidad
{
    public class Mensajes
    {
        public const string NO_CONEXION_SQL = " No se pudo establecer conexión con el servidor SQL.";
        public const string SQL = "894";
        public const string SQL_CONECT = "893";
        public const string SQL_SELECT = "895";
        public const string SQL_DELETE = "896";
        public const string SQL_INSERT = "897";
        public const string SQL_UPDATE = "898";
        /// <summary>
        /// Used both for failed connection attempts and for a database that is not found, by
        /// ValidarConexion in ConexionDbo and by CambiarStringConexion.
        /// </summary>
        public const string SQL_NO_CONEXION = "ID.899: No se pudo establecer conexión con el servidor SQL.";
        public const string SQL_CRUD_ERROR = "ID.901: No se pudo procesar la petición en el servidor SQL, revisar log de servicio.";
        public const string SQL_SELECCIONAR_SERVIDOR = "ID.902: No se pudo establecer conexión con el servidor SQL.";
        public const string SQL_USUARIO_INCORRECTO = "ID.903: No se pudo establecer conexión con el servidor SQL.";
        public const string SQL_CLAVE_INCORRECTA = "ID.904: No se pudo establecer conexión con el servidor SQL.";
        public const string SQL_SELECCIONAR_DATABASE = "ID.905: No se pudo establecer conexión con el servidor SQL.";
        public const string SQL_CAMPO_NO_EXISTE = "Campo {0} no existe.";
        public const string ARCHIVO_CONEXION_FORMATO= "ID.955: No se pudo establecer conexión con el servidor SQL.";
        public const string ARCHIVO_CONEXION_SERVIDOR = "ID.956: No se pudo establecer conexión con el servidor SQL.";
        public const string ARCHIVO_CONEXION_USUARIO = "ID.957: No se pudo establecer conexión con el servidor SQL.";
        public const string ARCHIVO_CONEXION_CLAVE = "ID.959: No se pudo establecer conexión con el servidor SQL.";
        public const string ARCHIVO_CONEXION_DATABASES = "ID.960: No se pudo establecer conexión con el servidor SQL.";
    }
}
