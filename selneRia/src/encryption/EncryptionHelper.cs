/*
 * Encrypts and decrypts byte arrays with Triple DES, using a key and IV given as strings and
 * turned into bytes with UTF-8. Each call builds its own provider and streams, so no state is
 * shared between calls. Encryption writes through a CryptoStream into a memory buffer; decryption
 * reads a CryptoStream over the ciphertext until it is exhausted. Exceptions, such as a key or IV
 * of the wrong byte length or a null input array, propagate to the caller because there is only
 * try/finally and no catch.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace selneRia.classes.encryption
{
    /// <summary>
    /// Provides methods for the encryption and decryption of data.
    /// </summary>
    public static class EncryptionHelper
    {
        /// <summary>
        /// Encrypts the data.
        /// </summary>
        /// <param name="aSecretKey">The system key.</param>
        /// <param name="aSecretKeyIV">The system key iv.</param>
        /// <param name="someInputBytes">The a data bytes.</param>
        /// <returns></returns>
        public static byte[] EncryptData(string aSecretKey, string aSecretKeyIV, byte[] someInputBytes)
        {
            byte[] somByteResult = null;

            MemoryStream objMemoryStream = null;
            CryptoStream objCryptoStream = null;

            try
            {
                // Key and IV are the UTF-8 bytes of the strings, so a character outside ASCII
                // counts as several bytes; Triple DES accepts only a 16- or 24-byte key and an
                // 8-byte IV, and any other length throws here.
                TripleDESCryptoServiceProvider _objCspro = new TripleDESCryptoServiceProvider { Key = Encoding.UTF8.GetBytes(aSecretKey), IV = Encoding.UTF8.GetBytes(aSecretKeyIV) };

                objMemoryStream = new MemoryStream();

                objCryptoStream = new CryptoStream(objMemoryStream, _objCspro.CreateEncryptor(), CryptoStreamMode.Write);
                objCryptoStream.Write(someInputBytes, 0, someInputBytes.Length);
                // FlushFinalBlock writes the padded last block; without it the buffer would lack
                // the final block. With the provider's default PKCS7 padding, 10 input bytes give
                // 16 output bytes.
                objCryptoStream.FlushFinalBlock();

                somByteResult = objMemoryStream.ToArray();

            }
            finally
            {
                if (objMemoryStream != null) objMemoryStream.Close();
                // The CryptoStream is closed after the stream beneath it, so its close can throw;
                // the empty catch discards that exception and keeps the already captured result.
                try { if (objCryptoStream != null) objCryptoStream.Close(); }
                catch { }
            }

            return somByteResult;
        }

        /// <summary>
        /// Decrypts the data.
        /// </summary>
        /// <param name="aSecretKey">The system key.</param>
        /// <param name="aSecretKeyIV">The system key IV.</param>
        /// <param name="someInputBytes">The encrypted data bytes.</param>
        /// <returns></returns>
        public static byte[] DecryptData(string aSecretKey, string aSecretKeyIV, byte[] someInputBytes)
        {
            byte[] somByteResult = null;

            MemoryStream objMemoryStream = null;
            CryptoStream objCryptoStream = null;

            try
            {
                TripleDESCryptoServiceProvider _objCspro = new TripleDESCryptoServiceProvider { Key = Encoding.UTF8.GetBytes(aSecretKey), IV = Encoding.UTF8.GetBytes(aSecretKeyIV) };

                objMemoryStream = new MemoryStream(someInputBytes);

                objCryptoStream = new CryptoStream(objMemoryStream, _objCspro.CreateDecryptor(), CryptoStreamMode.Read);

                // The plaintext after padding is removed is never longer than the ciphertext, so a
                // buffer the size of the input is enough for every read.
                somByteResult = new byte[someInputBytes.Length];
                int totalRead = 0, bytesRead;
                while ((bytesRead = objCryptoStream.Read(somByteResult, totalRead, somByteResult.Length - totalRead)) > 0) totalRead += bytesRead;
                // Trims the buffer to the bytes actually decrypted; a 16-byte ciphertext of 10
                // plain bytes ends with totalRead = 10.
                System.Array.Resize(ref somByteResult, totalRead);

            }
            finally
            {
                if (objMemoryStream != null) objMemoryStream.Close();
                try { if (objCryptoStream != null) objCryptoStream.Close(); }
                catch { }
            }

            return somByteResult;
        }
    }
}
