/*
 * Plain data holder describing a web service call: address, SOAP action, body content and optional
 * credentials. The constructor starts every string empty and autentificacion false.
 */
namespace Evveto.FrameWork.Entidad
{
    public class WebService
    {

        public string url { get; set; }

        public string accionSoap { get; set; }

        public string contenido { get; set; }

        public bool autentificacion { get; set; }

        public string usuario { get; set; }

        public string clave { get; set; }
        public WebService()
        {
            url = "";
            accionSoap = "";
            contenido = "";
            autentificacion = false;
            usuario = "";
            clave = "";
        }
    }
}
