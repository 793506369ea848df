/*
 * Wraps one ConexionDbo and forwards configuration loading, server and database listing, XML
 * writing and connection-string updates to it, adding field checks before any connection test.
 * Configuration values exist only after CargarConfiguracionDb has read the file, which
 * ObtenerConexion and the parameterless ActualizarStringConexion call themselves. Updating the
 * connection string always runs ValidarConexion first, so an update either returns true or ends in
 * an exception.
 */
using Evveto.FrameWork.BaseDeDatos;
using Evveto.FrameWork.Entidad;
using Evveto.FrameWork.Utilidad;
using System;
using System.Collections.Generic;

namespace Evveto.FrameWork.Aplicacion
{
    public class ConexionGestor : IConexion
    {

        /// <summary>
        /// Created in the constructor and shared by every member; the properties below read
        /// whatever the last CargarConfiguracionDb call loaded into it.
        /// </summary>
        private ConexionDbo objDbo;
        #region Constructor 
        public ConexionGestor()
        {
            objDbo = new ConexionDbo();
        }
        #endregion

        /// <summary>
        /// Only drops the reference; any later member call on this instance dereferences null.
        /// </summary>
        public void Dispose()
        {
            if (objDbo != null)
            {
                objDbo = null;
            }
        }

        ~ConexionGestor()
        {
            Dispose();
        }
 
        public bool CargarConfiguracionDb()
        {
            return objDbo.CargarConfiguracionDb();
        }

        public string UsuarioBaseDeDatos
        {
            get { return objDbo.UsuarioBaseDeDatos; }
        }

        public string ClaveBaseDeDatos
        {
            get { return objDbo.ClaveBaseDeDatos; }
        }

        public string NombreBaseDeDatos
        {
            get { return objDbo.NombreBaseDeDatos; }
        }

        public string ServidorDeBaseDeDatos
        {
            get { return objDbo.ServidorDeBaseDeDatos; }
        }

        public bool SeguridadIntegrada
        {
            get { return objDbo.SeguridadIntegrada; }
        }

        public bool SeguridadAuditoria
        {
            get { return objDbo.SeguridadAuditoria; }
        }

        public List<string> ObtenerListaServidores()
        {
            return objDbo.ObtenerListaServidores();
        }

        public List<string> ObtenerListaBaseDeDatos()
        {
            return objDbo.ObtenerListaBaseDeDatos();
        }

        public List<string> ObtenerListaBaseDeDatos(Conexion conexion)
        {
            return objDbo.ObtenerListaBaseDeDatos(conexion);
        }

        /// <summary>
        /// Checks run in a fixed order (server, then user and password only for SQL logins, then
        /// database), so the first blank field decides the message; blank means empty after Trim,
        /// and a null field throws before reaching these messages.
        /// </summary>
        public bool ValidarConexion(Conexion conexion)
        {
            if (conexion.servidor.Trim().Equals(""))
            {
                throw new Exception(Mensajes.SQL_SELECCIONAR_SERVIDOR);
            }
            
            if (!conexion.seguridadIntegrada)
            {
                if (conexion.usuario.Trim().Equals(""))
                {
                    throw new Exception(Mensajes.SQL_USUARIO_INCORRECTO);
                }

                if (conexion.password.Trim().Equals(""))
                {
                    throw new Exception(Mensajes.SQL_CLAVE_INCORRECTA);
                }
            }

            if (conexion.baseDeDatos.Trim().Equals(""))
            {
                throw new Exception(Mensajes.SQL_SELECCIONAR_DATABASE);
            }

            // Returns false when the server answers but the named database does not exist;
            // connection failures arrive as exceptions.
            return objDbo.ValidarConexion(conexion);
        }

        public void crearXML(Conexion conexion, string ruta)
        {
            objDbo.crearXML(conexion, ruta);
        }

        /// <summary>
        /// Reads the configuration file on every call, so changes made to the file since the last
        /// call are picked up; CargarConfiguracionDb reports problems by throwing, so its result is
        /// not checked.
        /// </summary>
        public Conexion ObtenerConexion()
        {
            Conexion conexion = new Conexion();
            CargarConfiguracionDb();
            conexion.baseDeDatos = NombreBaseDeDatos;
            conexion.servidor = ServidorDeBaseDeDatos;
            conexion.usuario = UsuarioBaseDeDatos;
            conexion.password = ClaveBaseDeDatos;
            conexion.seguridadIntegrada = SeguridadIntegrada;

            return conexion;
        }

        public bool ActualizarStringConexion(Conexion conexion)
        {
            return CambiarStringConexion(conexion);
        }
        
        /// <summary>
        /// Reloads the configuration file first, then validates and applies the settings stored
        /// there.
        /// </summary>
        public bool ActualizarStringConexion()
        {
            Conexion conexion = ObtenerConexion();
            return CambiarStringConexion(conexion);
        }
        
        /// <summary>
        /// Turns a false validation (database not found) into the same no-connection exception, so
        /// callers never get false from either ActualizarStringConexion overload.
        /// </summary>
        private bool CambiarStringConexion(Conexion conexion)
        {
            if (ValidarConexion(conexion))
            {
                objDbo.ActualizarStringConexion(conexion);
                return true;
            }
            else
            {
                throw new Exception(Mensajes.SQL_NO_CONEXION);
            }
        }
    }
}
