/*
 * Maps a short encoding name to a System.Text.Encoding instance. It falls back to Encoding.Default
 * when the name is null or not recognised.
 */
using System;

namespace garbeRen.classes.documents.handlers
{
    /// <summary>
    /// Helps user when using the encoding classes.
    /// </summary>
    public static class EncodingHandler
    {
        /// <summary>
        /// Get the encoding.
        /// </summary>
        /// <param name="aEncodingStringValue"></param>
        /// <returns></returns>
        public static System.Text.Encoding GetEncoding(string aEncodingStringValue)
        {
            // The default is also the result for any non-null name without a matching case.
            System.Text.Encoding vEncoding = System.Text.Encoding.Default;
            if (aEncodingStringValue != null)
            {
                // Lower-casing makes the match case-insensitive, but the name must otherwise match
                // exactly. So "UTF8" maps to UTF-8, while "utf-8" falls back to the default.
                switch (aEncodingStringValue.ToLower()) {
                    case "utf8":
                        vEncoding = System.Text.Encoding.UTF8;
                        break;
                    case "ascii":
                        vEncoding = System.Text.Encoding.ASCII;
                        break;
                    case "unicode":
                        vEncoding = System.Text.Encoding.Unicode;
                        break;
                    case "bigendianunicode":
                        vEncoding = System.Text.Encoding.BigEndianUnicode;
                        break;
                    case "utf7":
                        vEncoding = System.Text.Encoding.UTF7;
                        break;
                    case "utf32":
                        vEncoding = System.Text.Encoding.UTF32;
                        break;
                    // Listing ansi explicitly gives the same result as the fallback but makes the
                    // name recognised on purpose.
                    case "ansi":
                        vEncoding = System.Text.Encoding.Default;
                        break;
                }
            }
            return vEncoding;
        }
    }
}
