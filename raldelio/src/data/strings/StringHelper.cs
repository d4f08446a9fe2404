namespace raldelio.data.strings
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Security.Cryptography;

    public static class StringHelper
    {
        /// <summary>
        /// Generates a temporary random password.
        /// </summary>
        /// <param name="aCharNumber">Specify the number of characters of the password</param>
        /// <returns>The generated password</returns>
        public static string GeneratePassword(int aCharNumber)
        {
            // A GUID yields 32 hex digits once the dashes go; dropping "0" and "1" (and "l", "o",
            // which hex never has) leaves fewer, and only on average about 28, so aCharNumber must
            // stay well below 32 or Substring throws. Negative values throw too.
            return Guid.NewGuid().ToString().ToLower().Replace("-", "").Replace("l", "").Replace("1", "").Replace("o", "").Replace("0", "").Substring(0, aCharNumber);
        }
        /// <summary>
        /// Count occurences of a character in string
        /// </summary>
        /// <param name="aString">String to check</param>
        /// <param name="aCharacter">Character to count</param>
        /// <returns>Number of occurences</returns>
        public static int CountOccurencesOfChar(string aString, char aCharacter)
        {
            int lNbrOccurences = 0;

            // Null or empty input counts zero occurrences instead of throwing.
            if (!string.IsNullOrEmpty(aString))
            {
                // Loop through length of string
                for (int i = 0; i < aString.Length; i++)
                {
                    if (aString[i] == aCharacter)
                        lNbrOccurences++;
                }

            }

            return lNbrOccurences;
        }

        /// <summary>
        /// Check the format of a string (alphanumeric and '_' characters respectively a-z, A-Z, 0-9, _) and a limit size.
        /// </summary>
        /// <param name="aStringValue">String to check</param>
        /// <param name="aLimitSize">Maximum size limit</param>
        /// <returns>Boolean value</returns>
        public static bool CheckNameFormat(string aStringValue, int aLimitSize)
        {
            bool lResult = true;

            // The limit is placed into the quantifier, so "abc_1" passes with a limit of 5 and
            // fails with 4. An empty string always matches because the lower bound is 0.
            string lCheckStringControl = "^[a-zA-Z0-9_]{0," + aLimitSize.ToString() + "}$";

            // A null string or a negative limit makes IsMatch throw; the empty catch then leaves
            // lResult true, so such input is reported as valid.
            try
            {
                if (Regex.IsMatch(aStringValue, lCheckStringControl) == false)
                {
                    lResult = false;
                }
            }
            catch
            {
                // Do nothing
            }

            return lResult;
        }

        /// <summary>
        /// Gets a short string (with ... added) of the specified string with aCharNumber characters.
        /// </summary>
        public static string GetShortString(string st, int aCharNumber, bool aDotAdded = true)
        {
            string lResult = "";

            // The cut keeps aCharNumber - 4 characters, then adds three dots, so the result is one
            // shorter than aCharNumber: a 20-character string with a limit of 10 gives 6
            // characters plus "...". With aDotAdded false it is 4 shorter. A limit below 4 makes
            // Substring throw once the string is longer than that limit.
            if (st != null)
                if (st.Length > aCharNumber)
                    lResult = st.Substring(0, aCharNumber - 4) + (aDotAdded ? "..." : "");
                else
                    lResult = st;

            return lResult;
        }

        /// <summary>
        /// Returns a string surround by specified character in the aString. If character is not found twice in string, returns "" string;
        /// </summary>
        /// <param name="aString">String containing the string to get</param>
        /// <param name="aChar">Character surrounding the string</param>
        /// <returns>Return a string</returns>
        public static string GetStringBetween(string aString, char aChar)
        {
            string lResult = "";

            // Only the first two occurrences count: "a'bc'd'e" with ' gives "bc". Adjacent
            // characters give "". A null aString throws here.
            int lIndexChar = aString.IndexOf(aChar);
            int lIndexChar2 = -1;

            if (lIndexChar != -1)
                lIndexChar2 = aString.IndexOf(aChar, lIndexChar + 1);
            else
                lIndexChar2 = -1;

            if (lIndexChar > -1 && lIndexChar2 > -1)
                lResult = aString.Substring(lIndexChar + 1, lIndexChar2 - lIndexChar - 1);

            return lResult;
        }

        /// <summary>
        /// Generates a hashed string of a string by calling HashAlgorithm class
        /// </summary>
        /// <param name="aString">String to encode</param>
        /// <param name="aHashName">Name of desired algorithm</param>
        public static string HashString(string aString, string aHashName)
        {
            // The name is resolved by HashAlgorithm.Create, for example "SHA256"; an unknown name
            // returns null and is turned into an ArgumentException. A null aString throws in
            // GetBytes.
            var hash = HashAlgorithm.Create(aHashName);
            if (hash == null)
                throw new ArgumentException("Unrecognized hash name", "hashName");

            // UTF-8 bytes are hashed and the digest is Base64-encoded, so a 32-byte SHA-256 digest
            // gives a 44-character string.
            var hashBytes = hash.ComputeHash(Encoding.UTF8.GetBytes(aString));
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Get the formatted ended string
        /// </summary>
        /// <param name="aPath">String to format</param>
        /// <param name="aEndingString">String to concat at the end</param>
        /// <returns>Formatted string</returns>
        public static string GetEndedString(this string aPath, string aEndingString)
        {
            // An empty or null path gives "" rather than the ending alone.
            if (!string.IsNullOrEmpty(aPath))
            {
                if (!aPath.EndsWith(aEndingString))
                    return aPath + aEndingString;
                else
                    return aPath;
            }
            else
                return "";

        }

        /// <summary>
        /// Replace {} argument by a string in another string (entier chaine)
        /// </summary>
        /// <param name="aString">String where to replace</param>
        /// <param name="aIndex">Index of argument in {]</param>
        /// <param name="aReplaceString">String to replace</param>
        /// <param name="aWholeReplaceString">String to replace the full {} and not only . argument</param>
        public static string GetFormatString(this string aString, int aIndex, string aReplaceString, string aWholeReplaceString = null)
        {
            // Finds the first "{n}" and, if it sits inside an outer brace group such as "{name
            // {0}}", replaces that whole group. Without aWholeReplaceString the outer braces are
            // removed and only "{n}" inside is substituted: "a{x{0}y}b" with "Z" gives "axZyb".
            string lIndexString = "{" + aIndex.ToString() + "}";

            int lArgumentIndex = aString.IndexOf(lIndexString);

            if (lArgumentIndex > -1)
            {
                string lFunctionIndex = lIndexString;
                string lResultString = "";
                // The backward search starts just before "{n}" and skips quoted text and balanced
                // () and {} pairs, so only a truly enclosing "{" is found.
                int lIndexR = GetIndexOfLastString(aString, "{", lArgumentIndex - 1);

                if (lIndexR > -1)
                {

                    int lIndex_R2 = GetIndexOfNextString(aString, "}", lArgumentIndex + lIndexString.Length);
                    // If no closing "}" is found, lFunctionIndex stays "{n}", and the substring
                    // then removes its braces, so only the argument itself is replaced.
                    if (lIndex_R2 > -1 && lIndex_R2 < aString.Length)
                        lFunctionIndex = aString.Substring(lIndexR, lIndex_R2 - lIndexR + 1);


                    if (aWholeReplaceString == null)
                        lResultString = lFunctionIndex.Substring(1, lFunctionIndex.Length - 2).Replace(lIndexString, aReplaceString);
                    else
                        lResultString = (aWholeReplaceString);


                }
                else
                    lResultString = (aReplaceString);

                // String.Replace changes every copy of the matched group, not only the first one
                // found.
                aString = aString.Replace(lFunctionIndex, lResultString);
            }

            return aString;
        }

        /// <summary>
        /// Gets the index of the last specified string in another string
        /// </summary>
        /// <param name="st">String containing the string</param>
        /// <param name="stv">String to seek in the string</param>
        /// <param name="aStartIndex">Index where to start the seek</param>
        /// <returns>The index of the string</returns>
        public static int GetIndexOfLastString(string st, string stv, int aStartIndex)
        {
            int result = aStartIndex;
            bool exit = false;

            // Walks left from aStartIndex. A quote or a closing bracket of the matching kind makes
            // it skip back past its partner by recursion, so nested or quoted characters are not
            // matched. Returns -1 when nothing is found, or when a skip runs past the start.
            while (result >= 0 && !exit)
            {
                if (st.Substring(result, 1) == "\"" && stv != "\"")
                    result = GetIndexOfLastString(st, "\"", result - 1) - 1;

                else if (st.Substring(result, 1) == ")" && stv == "(")
                    result = GetIndexOfLastString(st, "(", result - 1) - 1;

                else if (st.Substring(result, 1) == "}" && stv == "{")
                    result = GetIndexOfLastString(st, "{", result - 1) - 1;

                else if (st.Substring(result, 1) == stv)
                    exit = true;

                else
                    result--;
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the next specified string in another string
        /// </summary>
        /// <param name="st">String containing the string</param>
        /// <param name="stv">String to seek in the string</param>
        /// <param name="aStartIndex">Index where to start the seek</param>
        /// <returns>The index of the string</returns>
        public static int GetIndexOfNextString(string st, string stv, int aStartIndex)
        {
            int result = aStartIndex;
            bool exit = false;

            // Mirror of GetIndexOfLastString walking right. It returns st.Length or greater when
            // nothing is found, not -1, so callers testing only for -1 get an index past the end.
            while (result < st.Length && result > -1 && !exit)
            {
                if (st.Substring(result, 1) == "\"" && stv != "\"")
                    result = GetIndexOfNextString(st, "\"", result + 1) + 1;

                else if (st.Substring(result, 1) == "(" && stv == ")")
                    result = GetIndexOfNextString(st, ")", result + 1) + 1;

                else if (st.Substring(result, 1) == "{" && stv == "}")
                    result = GetIndexOfNextString(st, "}", result + 1) + 1;

                else if (st.Substring(result, 1) == stv)
                    exit = true;

                else
                    result++;
            }

            return result;
        }
    }
}
