/*
 * Static text helpers: a running-XOR character transform, Triple DES encryption and decryption to
 * and from Base64 with a key derived from a text password, and an MD5 hex digest. Encriptar and
 * Desencriptar need the same clave to round-trip; each builds a fresh provider per call.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Evveto.FrameWork.Utilidad
{
    public class Cifrado
    {
        /// <summary>
        /// Key length for Triple DES, three 8-byte subkeys; the password's UTF-8 bytes are cut or
        /// zero-padded to this length.
        /// </summary>
        private static int keySize = 24;
        private static int ivSize = 8;

        /// <summary>
        /// Starts from the text length and XORs each ASCII byte into a running value, emitting that
        /// value as a character at each step. Example: for AB the value starts at 2, becomes
        /// 2^65=67 (C), then 67^66=1, giving C followed by character 1. Non-ASCII characters encode
        /// as ? (63). Bytes change only the low seven bits, so the upper bits stay those of the
        /// length; a length that puts the value in the surrogate range makes ConvertFromUtf32 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ObtenerASCII(string texto)
        {
            ASCIIEncoding encoderAscii = new ASCIIEncoding();
            Byte[] encodedBytes = null;
            string textoEncriptado = "";
            int inicio = texto.Length;
            try
            {

                encodedBytes = encoderAscii.GetBytes(texto);
                foreach (int letra in encodedBytes)
                {
                    inicio ^= letra;
                    textoEncriptado += Char.ConvertFromUtf32(inicio);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (EncoderFallbackException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return textoEncriptado;
        }

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise the UTF-8 text is encrypted in ECB
        /// mode with PKCS7 padding and returned as Base64. Example: 5 input bytes pad to one 8-byte
        /// block and give 12 Base64 characters; 16 bytes gain a full padding block, making 24 bytes
        /// and 32 characters.
        /// </summary>
        public static string Encriptar(string texto, string clave)
        {
            if (String.IsNullOrEmpty(texto)) { return texto; }

            try
            {
                // Example: a 10-character ASCII clave gives 10 key bytes followed by 14 zero
                // bytes; only the first 24 bytes of a longer one count, so passwords sharing those
                // bytes act as the same key.
                Byte[] keyArray = Encoding.UTF8.GetBytes(clave);
                Byte[] ivArray = Encoding.UTF8.GetBytes(clave);
                Array.Resize(ref keyArray, keySize);
                Array.Resize(ref ivArray, ivSize);

                Byte[] toEncryptArray = Encoding.UTF8.GetBytes(texto);
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                // Clear wipes the provider's key and releases its resources once the final block
                // is produced.
                tdes.Clear();

                return Convert.ToBase64String(resultArray, 0, resultArray.Length).ToString();
            }
            catch (ArgumentNullException ex)
            {
                // A null clave fails in GetBytes with ArgumentNullException and a key the provider
                // rejects raises CryptographicException; each is rewrapped with its own message.
                throw new Exception(ex.Message, ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (EncoderFallbackException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (CryptographicException ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reverses Encriptar: text that is not valid Base64 raises FormatException, and a
        /// different clave or altered data usually fails the PKCS7 padding check with
        /// CryptographicException; all are rewrapped as Exception with the original inside.
        /// </summary>
        public static string Desencriptar(string texto, string clave)
        {
            if (String.IsNullOrEmpty(texto)) { return texto; }

            try
            {
                Byte[] keyArray = Encoding.UTF8.GetBytes(clave);
                Byte[] ivArray = Encoding.UTF8.GetBytes(clave);
                Array.Resize(ref keyArray, keySize);
                Array.Resize(ref ivArray, ivSize);

                Byte[] toEncryptArray = Convert.FromBase64String(texto);
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                // Bytes are read back as UTF-8, matching how Encriptar encoded the text.
                return Encoding.UTF8.GetString(resultArray);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (FormatException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (DecoderFallbackException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (CryptographicException ex)
            {
                throw new Exception(ex.Message, ex);
            }

            
        }

        /// <summary>
        /// Hashes the ASCII bytes of texto, so every non-ASCII character counts as ?, and returns
        /// the 16-byte digest as 32 lowercase hex characters, two per byte from x2.
        /// </summary>
        public static string MD5(string texto)
        {

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(texto));
            byte[] result = md5.Hash;
            StringBuilder strBuilder = new StringBuilder();

            for (int i = 0; i < result.Length; i++)
            {
                strBuilder.Append(result[i].ToString("x2"));
            }

            return strBuilder.ToString();
        }

    }
}
