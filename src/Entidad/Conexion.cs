/*
 * Plain data holder for one connection's settings, passed between the managers, the validation
 * code and the XML writer. The parameterless constructor sets every string to empty and both flags
 * to false, so the Trim checks in ValidarConexion see blanks rather than null; the full
 * constructor stores its arguments as given, nulls included.
 */
namespace Evveto.FrameWork.Entidad
{
    public class Conexion
    {
        #region "Propiedades"
        public string servidor { get; set; }
        public string baseDeDatos { get; set; }
        public string usuario { get; set; }

        public string password { get; set; }

        public bool seguridadIntegrada { get; set; }

        public bool seguridadAuditoria { get; set; }

        #endregion

        public Conexion()
        {
            this.servidor = "";
            this.baseDeDatos = "";
            this.usuario = "";
            this.password = "";
            this.seguridadIntegrada = false;
            this.seguridadAuditoria = false;
        }

        public Conexion(string servidor, string baseDeDatos, string usuario, string password, bool serguridadIntegrada, bool seguridadAuditoria)
        {
            this.servidor = servidor;
            this.baseDeDatos = baseDeDatos;
            this.usuario = usuario;
            this.password = password;
            this.seguridadIntegrada = serguridadIntegrada;
            this.seguridadAuditoria = seguridadAuditoria;
        }

    }
}
