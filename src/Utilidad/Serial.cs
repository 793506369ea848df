using System;

namespace Evveto.FrameWork.Utilidad
{
    public class Serial
    {

        public static string Generar()
        {
            Guid serial = new Guid();
            serial = Guid.NewGuid();
            return serial.ToString();
        }

    }
}
