/*
 * Declares the operations ConexionGestor implements and extends IDisposable so implementations can
 * sit in using blocks. It exposes SeguridadAuditoria but not SeguridadIntegrada, and only the
 * parameterless ActualizarStringConexion, which in ConexionGestor reloads the configuration file
 * before validating.
 */
using Evveto.FrameWork.Entidad;
using System;
using System.Collections.Generic;

namespace Evveto.FrameWork.BaseDeDatos
{
    public interface IConexion:IDisposable
    {
        bool CargarConfiguracionDb();

        string UsuarioBaseDeDatos
        {
            get;
        }

        string ClaveBaseDeDatos
        {
            get;
        }

        string NombreBaseDeDatos
        {
            get;
        }

        string ServidorDeBaseDeDatos
        {
            get;
        }

        bool SeguridadAuditoria
        {
            get;
        }

        List<string> ObtenerListaServidores();

        List<string> ObtenerListaBaseDeDatos();

        List<string> ObtenerListaBaseDeDatos(Conexion conexion);

        bool ValidarConexion(Conexion conexion);

        void crearXML(Conexion conexion, string ruta);

        Conexion ObtenerConexion();

        bool ActualizarStringConexion();
    }
}
