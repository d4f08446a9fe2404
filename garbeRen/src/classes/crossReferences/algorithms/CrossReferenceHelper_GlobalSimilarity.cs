/*
 * Scores two strings with 100 when they match ignoring case, after the same level-based cleanup as
 * the other helpers. Otherwise it gives a small score when the tail of the longer string equals
 * the shorter one. Estimate returns 0 when neither test holds. GetLevelTitle gives the English
 * label for the method.
 */
using raldelio.data.@global;
using System;

namespace garbeRen.classes.crossReferences.algorithms
{
    /// <summary>
    /// Helps users with cross references.
    /// </summary>
    public static class CrossReferenceHelper_GlobalSimilarity
    {
        /// <summary>
        /// Gets the level title.
        /// </summary>
        /// <returns></returns>
        public static GlobalObjectAttribute GetLevelTitle()
        {
            return new GlobalObjectAttribute()
            {
                Values = new System.Collections.Generic.List<GlobalObjectAttributeValue>()
                {
                    new GlobalObjectAttributeValue("en", " Global similarity")
                }
            };
        }
        /// <summary>
        /// Compares the two strings.
        /// </summary>
        /// <returns></returns>
        public static float Estimate(string aSourceString, string aDestinationString, int aComparisonLevel = 1)
        {
            // Only inputs that are empty before cleanup are rejected here. Two whitespace-only
            // strings both trim to empty at level 1 and then score 100 at the equality test.
            if (string.IsNullOrEmpty(aSourceString) | string.IsNullOrEmpty(aDestinationString))
            {
                return 0;
            }
            if (aComparisonLevel >= 1)
            {
                aSourceString = aSourceString.Trim().Replace("  ", " ");
                aDestinationString = aDestinationString.Trim().Replace("  ", " ");
            }
            if (aComparisonLevel >= 2)
            {
                // Punctuation becomes a space and apostrophes are dropped, so "don't" and "dont"
                // compare equal.
                aSourceString = aSourceString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
                aDestinationString = aDestinationString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
            }
            if (aSourceString.ToLower() == aDestinationString.ToLower())
            {
                return 100;
            }
            else if (aSourceString.Length < aDestinationString.Length)
            {
                // The tail after the first N characters, with N the shorter length, must equal the
                // shorter string. That needs the longer string to be exactly twice as long, so any
                // partial score is 1/2 * 6 = 3; for example, "ab" against "xxab" gives 2/4 * 6 =
                // 3.
                if ((aDestinationString.Substring(aSourceString.Length).ToLower() == aSourceString.ToLower()))
                {
                    // The lengths are divided as float, so the ratio keeps its fraction before it is
                    // scaled by 6.
                    return (float)aSourceString.Length / aDestinationString.Length * 6;
                }
            }
            else if (aDestinationString.Length <= aSourceString.Length)
            {
                // Same test with the roles swapped. Equal lengths also land here, where the empty
                // tail cannot match the non-empty destination, so they score 0.
                if ((aSourceString.Substring(aDestinationString.Length).ToLower() == aDestinationString.ToLower()))
                {
                    return (float)aDestinationString.Length / aSourceString.Length * 6;
                }
            }
            return 0;
        }
    }
}
