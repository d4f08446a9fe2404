/*
 * Scores two strings word by word. A case-insensitive full match after cleanup returns 100.
 * Otherwise each source word earns points from the first destination word it matches, and the
 * average per source word is scaled by 6. The comparison level controls whitespace and punctuation
 * cleanup as in the other helpers, and GetLevelTitle gives the English label.
 */
using raldelio.data.@global;
using System;

namespace garbeRen.classes.crossReferences.algorithms
{
    /// <summary>
    /// Helps users with cross references.
    /// </summary>
    public static class CrossReferenceHelper_WordMatching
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
                    new GlobalObjectAttributeValue("en", " Word matching")
                }
            };
        }
        /// <summary>
        /// Compares the two strings.
        /// </summary>
        /// <returns></returns>
        public static float Estimate(string aSourceString, string aDestinationString, int aComparisonLevel = 1)
        {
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
                aSourceString = aSourceString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
                aDestinationString = aDestinationString.Replace(".", " ").Replace(",", " ").Replace(";", " ").Replace(":", " ").Replace("?", " ").Replace("!", " ").Replace("'", "");
            }
            if (aSourceString.ToLower() == aDestinationString.ToLower())
            {
                return 100;
            }
            float vCurrentMark = 0;
            // Splitting on single spaces keeps empty entries, so any remaining double spaces yield
            // empty words that still count in the divisor.
            string[] vSourceWords = aSourceString.Split(new char[] { ' ' });
            string[] vDestinationWords = aDestinationString.Split(new char[] { ' ' });
            int vSourceWordsCount = vSourceWords.Length;
            int vDestinationWordsCount = vDestinationWords.Length;
            for (int j = 0; j < vSourceWordsCount; j++)
            {
                string vSourceWord = vSourceWords[j];
                // try do not continue if result is too poor
                if ((((double)(j)) / ((double)(vSourceWordsCount)) > 0.5) & vCurrentMark == 0)
                {
                    // With 4 source words, the loop stops at j = 3 (3/4 > 0.5) if none of words 0
                    // to 2 matched, leaving the mark at 0.
                    break;
                }
                for (int j2 = 0; j2 < vDestinationWordsCount; j2++)
                {
                    string vDestinationWord = vDestinationWords[j2];
                    // A full word match ignores case and adds 5, the largest per-word gain. The
                    // break then moves on to the next source word.
                    if (vSourceWord.ToLower() == vDestinationWord.ToLower())
                    {
                        vCurrentMark += 5;
                        break;
                    }
                    else if ((vSourceWord.Length <= vDestinationWord.Length) && (vDestinationWord.StartsWith(vSourceWord)))
                    {
                        // The prefix tests use StartsWith, which is case-sensitive, unlike the
                        // equality above. They add the shorter length over the longer, which is at
                        // most 1.
                        vCurrentMark += ((float)(vSourceWord.Length)) / ((float)(vDestinationWord.Length));
                        break;
                    }
                    else if ((vSourceWord.Length > vDestinationWord.Length) && (vSourceWord.StartsWith(vDestinationWord)))
                    {
                        vCurrentMark += ((float)(vDestinationWord.Length)) / ((float)(vSourceWord.Length));
                        break;
                    }
                }
            }
            // The divisor counts every source word, including those skipped by the early stop.
            // Example: "red car" against "red cars" gives 5 + 3/4 = 5.75, then 5.75 / 2 * 6 =
            // 17.25. Without the 100 shortcut, the maximum is 5 * 6 = 30.
            return (vCurrentMark / vSourceWordsCount) * 6;
        }
    }
}
