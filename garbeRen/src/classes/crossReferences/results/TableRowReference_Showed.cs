/*
 * Extends a row reference with the column values to display for that row, kept as a list of valued
 * column references. The base constructor creates the row key list and this one creates the
 * displayed list, so both start empty rather than null. Export in the result class writes each
 * entry's Value as one tab-separated field.
 */
using System;
using System.Collections.Generic;

namespace garbeRen.classes.crossReferences.results
{
    /// <summary>
    /// A found table row reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(classes.crossReferences.results.TableRowReference_Showed))]
    [global::System.Xml.Serialization.XmlRootAttribute("tableRowReference_Showed", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableRowReference_Showed", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class TableRowReference_Showed : TableRowReference
    {
        /// <summary>
        /// Gets or sets the shwoed columns.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("rowShowedColumns")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("rowShowedColumn")]
        public System.Collections.Generic.List<TableColumnReference_Valued> RowShowedColumns {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableRowReference_Showed()
            : base()
        {
            // Creating the list here lets callers add displayed values at once and lets Export
            // enumerate it without a null check.
            this.RowShowedColumns = new System.Collections.Generic.List<TableColumnReference_Valued>();
        }
    }
}
