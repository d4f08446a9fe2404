using System;
using System.Collections.Generic;

namespace garbeRen.classes.crossReferences.results
{
    /// <summary>
    /// A cross-reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableRowCrossReference", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlRootAttribute("tableRowCrossReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class TableRowCrossReference
    {
        /// <summary>
        /// Gets or sets the source table row reference.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("sourceTableRowReference")]
        public classes.crossReferences.results.TableRowReference_Showed SourceTableRowReference {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the destination table row references (in the right order).
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("destinationTableRowReferences")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("destinationTableRowReference")]
        public System.Collections.Generic.List<classes.crossReferences.results.TableRowReference_Estimated> DestinationTableRowReferences {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableRowCrossReference()
        {
        }
    }
}
