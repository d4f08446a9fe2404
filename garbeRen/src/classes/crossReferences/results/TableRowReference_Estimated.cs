using System;

namespace garbeRen.classes.crossReferences.results
{
    /// <summary>
    /// A found table row reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableRowReference_Estimated", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlRootAttribute("estimatedTableRowReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class TableRowReference_Estimated : TableRowReference_Showed
    {
        /// <summary>
        /// Gets or sets the mark.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("mark")]
        public float Mark
        {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableRowReference_Estimated()
            : base()
        {
            // A score of 0 means not scored; exact matches reach 100.
            this.Mark = 0f;
        }
    }
}
