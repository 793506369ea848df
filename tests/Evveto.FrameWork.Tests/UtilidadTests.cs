/*
 * Checks the helper utilities: Cifrado encrypts and decrypts with a key and computes hashes, Log
 * appends to a per-day text file in the Log folder, and Serial and Utilidad produce identifiers
 * and formatted dates. The assembly attribute below makes every test in the assembly run one at a
 * time, since they share folders and static state.
 */
using Evveto.FrameWork.Utilidad;
using System;
using System.IO;
using Xunit;

// Las pruebas comparten la carpeta base del programa (Recursos, Log) y BaseDbo.conexionString.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evveto.FrameWork.Tests
{
    public class UtilidadTests
    {
        private const string clave = "ClaveDePrueba.Evveto2026";

        public static string LeerLogDeHoy()
        {
            // The file name carries today's date as ddMMyyyy, so this reads only the log written
            // during the current day.
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Log", "Log_" + DateTime.Now.ToString("ddMMyyyy") + ".txt"));
        }

        [Fact]
        public void Cifrado_EncriptaYDesencriptaConLaMismaClave()
        {
            string cifrado = Cifrado.Encriptar("Texto secreto ñandú", clave);

            Assert.NotEqual("Texto secreto ñandú", cifrado);
            Assert.Equal("Texto secreto ñandú", Cifrado.Desencriptar(cifrado, clave));
            // Known MD5 of "abc", expected as lowercase hexadecimal with no separators.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Cifrado.MD5("abc"));
            // The expected value has a NUL character in the middle and is checked exactly as
            // written.
            Assert.Equal("b\0c", Cifrado.ObtenerASCII("abc"));
        }

        [Fact]
        public void Cifrado_ClaveIncorrectaTextoNoBase64OVacio()
        {
            string cifrado = Cifrado.Encriptar("Texto secreto", clave);

            // A wrong key must throw instead of returning garbage text.
            Assert.Throws<Exception>(() => Cifrado.Desencriptar(cifrado, "OtraClaveDePrueba.Evveto"));
            // Input that is not Base64 is wrapped in an Exception whose InnerException is the
            // FormatException.
            Assert.IsType<FormatException>(Assert.Throws<Exception>(() => Cifrado.Desencriptar("no es base64!", clave)).InnerException);
            Assert.Equal("", Cifrado.Desencriptar("", clave));
            Assert.Equal("", Cifrado.Encriptar("", clave));
        }

        [Fact]
        public void Log_GeneraEnLaCarpetaLog()
        {
            // A fresh GUID marks this run's entries so the checks can find them in the shared
            // daily file.
            string marca = Serial.Generar();

            Assert.True(Log.Generar(new InvalidOperationException("Falla " + marca), "Nota " + marca));
            Assert.True(Log.Generar("Mensaje " + marca));

            string contenido = LeerLogDeHoy();
            // With the exception overload, the note is written after "Mensaje:" and the exception
            // text after "Nota:".
            Assert.Contains("Mensaje: Nota " + marca, contenido);
            Assert.Contains("Nota: Falla " + marca, contenido);
            Assert.Contains("Mensaje: Mensaje " + marca, contenido);
        }

        [Fact]
        public void Serial_Fechas_Y_Saludo()
        {
            Assert.True(Guid.TryParse(Serial.Generar(), out _));
            Assert.NotEqual(Serial.Generar(), Serial.Generar());
            Assert.Equal(DateTime.Now.ToString("dd/MM/yyyy"), Utilidad.Utilidad.FechaActual());
            // The first 16 characters are the date, a space and HH:mm, so seconds are left out of
            // the comparison.
            Assert.Equal(Utilidad.Utilidad.FechaActual() + DateTime.Now.ToString(" HH:mm"), Utilidad.Utilidad.FechaHoraAcutal().Substring(0, 16));
            // The fixed value shows FormatoFechaHora is day/month/year with 24-hour time and
            // seconds.
            Assert.Equal("13/12/2026 15:30:00", new DateTime(2026, 12, 13, 15, 30, 0).ToString(Utilidad.Utilidad.FormatoFechaHora));
            ITest prueba = new Test();
            Assert.Equal("Hola mundo", prueba.HelloWorld);
        }
    }
}
