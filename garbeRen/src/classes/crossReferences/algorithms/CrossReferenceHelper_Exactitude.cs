/*
 * Scores two strings all-or-nothing. After optional cleanup, it returns 100 when they are equal
 * ignoring case and 0 otherwise. GetLevelTitle supplies the English display label for this method.
 * Estimate's comparison level turns on whitespace cleanup at 1 and punctuation removal at 2.
 */
using raldelio.data.@global;
using System;

namespace garbeRen.classes.crossReferences.algorithms
{
    /// <summary>
    /// Helps users with cross references.
    /// </summary>
    public static class CrossReferenceHelper_Exactitude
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
                    new GlobalObjectAttributeValue("en", " Exactitude (no case sensitive)")
                }
            };
        }
        /// <summary>
        /// Compares the two strings.
        /// </summary>
        /// <returns></returns>
        public static float Estimate(string aSourceString, string aDestinationString, int aComparisonLevel = 1)
        {
            // A null or empty side scores 0 before any cleanup is applied.
            if (string.IsNullOrEmpty(aSourceString) | string.IsNullOrEmpty(aDestinationString))
            {
                return 0;
            }
            if (aComparisonLevel >= 1)
            {
                // Each Replace is a single pass, so four spaces in a row become two, not one.
                aSourceString = aSourceString.Trim().Replace("  ", " ");
                aDestinationString = aDestinationString.Trim().Replace("  ", " ");
            }
            if (aComparisonLevel >= 2)
            {
                // Punctuation becomes a space but apostrophes are removed outright, so "don't" and
                // "dont" compare equal.
                aSourceString = aSourceString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
                aDestinationString = aDestinationString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
            }
            // Trimming can turn a whitespace-only input into an empty string, and this second
            // check scores that case 0.
            if (string.IsNullOrEmpty(aSourceString) | string.IsNullOrEmpty(aDestinationString))
            {
                return 0;
            }
            // Lower-casing both sides makes the equality test ignore case.
            if (aSourceString.ToLower() == aDestinationString.ToLower())
            {
                return 100;
            }
            return 0;
        }
    }
}
