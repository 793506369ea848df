/*
 * Returns a new random GUID string on each call, 36 characters with hyphens.
 */
using System;

namespace Evveto.FrameWork.Utilidad
{
    public class Serial
    {

        public static string Generar()
        {
            return Guid.NewGuid().ToString();
        }

    }
}
