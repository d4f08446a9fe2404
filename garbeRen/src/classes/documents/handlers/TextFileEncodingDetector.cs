using System;
using System.IO;
using System.Text;

namespace garbeRen.classes.documents.handlers
{
    /// <summary>
    /// Detects the encoding of a text file.
    /// </summary>
    public static class TextFileEncodingDetector
    {
        /// <summary>
        /// Returns the encoding named by the file's byte order mark, else UTF8 when the file holds
        /// non-ASCII bytes that are valid UTF-8, else null (plain ASCII or an ANSI code page).
        /// The static Encoding instances are returned, so callers may compare by reference.
        /// </summary>
        public static Encoding DetectTextFileEncoding(string aFilePath)
        {
            byte[] vBytes = File.ReadAllBytes(aFilePath);
            if (vBytes.Length >= 4 && vBytes[0] == 0xFF && vBytes[1] == 0xFE && vBytes[2] == 0 && vBytes[3] == 0)
            {
                return Encoding.UTF32;
            }
            if (vBytes.Length >= 3 && vBytes[0] == 0xEF && vBytes[1] == 0xBB && vBytes[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            if (vBytes.Length >= 2 && vBytes[0] == 0xFF && vBytes[1] == 0xFE)
            {
                return Encoding.Unicode;
            }
            if (vBytes.Length >= 2 && vBytes[0] == 0xFE && vBytes[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode;
            }
            if (vBytes.Length >= 4 && vBytes[0] == 0x2B && vBytes[1] == 0x2F && vBytes[2] == 0x76 && (vBytes[3] == 0x38 || vBytes[3] == 0x39 || vBytes[3] == 0x2B || vBytes[3] == 0x2F))
            {
                return Encoding.UTF7;
            }
            if (Array.Exists(vBytes, vByte => vByte >= 0x80))
            {
                try
                {
                    new UTF8Encoding(false, true).GetString(vBytes);
                    return Encoding.UTF8;
                }
                catch (DecoderFallbackException)
                {
                }
            }
            return null;
        }
    }
}
