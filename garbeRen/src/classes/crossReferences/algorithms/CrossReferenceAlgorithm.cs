using System;

namespace garbeRen.classes.crossReferences.algorithms
{
    /// <summary>
    /// The similarity algorithm of a cross-reference similarity rule.
    /// </summary>
    public enum CrossReferenceAlgorithm
    {
        /// <summary>
        /// Character-level similarity of the whole values (CrossReferenceHelper_GlobalSimilarity).
        /// </summary>
        Levenshtein,
        /// <summary>
        /// Shared words of the values (CrossReferenceHelper_WordMatching).
        /// </summary>
        Dice,
        /// <summary>
        /// Equal values, ignoring case (CrossReferenceHelper_Exactitude).
        /// </summary>
        Exactitude
    }
}
