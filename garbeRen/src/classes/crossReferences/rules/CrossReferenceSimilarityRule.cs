using System;

namespace garbeRen.classes.crossReferences.rules
{
    /// <summary>
    /// A cross-reference similarity rule.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlTypeAttribute("CrossReferenceSimilarityRule", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlRootAttribute("crossReferenceSimilarityRule", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class CrossReferenceSimilarityRule
    {
        /// <summary>
        /// Gets or sets the source column reference.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("sourceTableColumnReference")]
        public TableColumnReference SourceTableColumnReference {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the destination column reference.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("destinationTableColumnReference")]
        public TableColumnReference DestinationTableColumnReference {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the algorithm.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("algorithm")]
        public global::garbeRen.classes.crossReferences.algorithms.CrossReferenceAlgorithm Algorithm
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("weight")]
        public float Weight
        {
            // Stored as float, but the parameterised constructor accepts only whole-number
            // weights.
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public CrossReferenceSimilarityRule()
        {
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public CrossReferenceSimilarityRule(TableColumnReference aSourceTableColumnReference, TableColumnReference aDestinationTableColumnReference, classes.crossReferences.algorithms.CrossReferenceAlgorithm aAlgorithm, int aWeight)
        {
            // The column references are stored as given, with no null check.
            this.SourceTableColumnReference = aSourceTableColumnReference;
            this.DestinationTableColumnReference = aDestinationTableColumnReference;
            this.Algorithm = aAlgorithm;
            this.Weight = aWeight;
        }
    }
}
