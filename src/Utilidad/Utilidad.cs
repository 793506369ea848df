/*
 * Static helpers returning the local current date, or date and time, as day-first text.
 */
using System;

namespace Evveto.FrameWork.Utilidad
{
    public class Utilidad
    {

        /// <summary>
        /// Mutable statics, so a change affects every later caller; in custom formats / and : stand
        /// for the current culture's date and time separators, and HH is the 24-hour clock.
        /// </summary>
        public static string FormatoFecha = "dd/MM/yyyy";
        public static string FormatoFechaHora = "dd/MM/yyyy HH:mm:ss";

        public static string FechaActual()
        {
            return DateTime.Now.ToString(FormatoFecha);
        }

        public static string FechaHoraAcutal()
        {
            return DateTime.Now.ToString(FormatoFechaHora);
        }


    }
}
