using System.Collections.Generic;

namespace garbeRen.classes.crossReferences
{
    /// <summary>
    /// A table row reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(classes.crossReferences.results.TableRowReference_Estimated))]
    [global::System.Xml.Serialization.XmlRootAttribute("tableRowReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableRowReference", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlIncludeAttribute(typeof(classes.crossReferences.results.TableRowReference_Showed))]
    public class TableRowReference
    {
        /// <summary>
        /// Gets or sets the row index.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("rowIndex")]
        public int RowIndex {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the row key fields.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute("rowKeyFields")]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("rowKeyField")]
        public System.Collections.Generic.List<TableColumnReference_Valued> RowKeyColumns {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableRowReference()
        {
            // Starts with no keys, so a new reference is index-based until a key is added.
            this.RowKeyColumns = new List<TableColumnReference_Valued>();
        }
        /// <summary>
        /// Gets the reference kind of the instance.
        /// </summary>
        /// <returns></returns>
        public TableRowReferenceKind GetKind()
        {
            // The kind is derived, not stored: any key column switches the reference to
            // name-based.
            if (this.RowKeyColumns.Count == 0)
            {
                return TableRowReferenceKind.Index;
            }
            else
            {
                return TableRowReferenceKind.Name;
            }
        }
        /// <summary>
        /// Gets the reference identifier.
        /// </summary>
        /// <returns></returns>
        public object GetIdentifier()
        {
            if (this.GetKind() == TableRowReferenceKind.Name)
            {
                // Returns the live list, not a copy, so changes made by the caller affect this
                // reference.
                return this.RowKeyColumns;
            }
            else
            {
                return this.RowIndex;
            }
        }
        /// <summary>
        /// Adds a row key column.
        /// </summary>
        /// <param name="aColumnName"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public bool AddRowKeyColumn(string aColumnName, string aValue)
        {
            // Duplicate column names are not checked; the method always returns true.
            this.RowKeyColumns.Add(new TableColumnReference_Valued(aColumnName, aValue));
            return true;
        }
        /// <summary>
        /// Adds a row key column.
        /// </summary>
        /// <param name="aColumnIndex"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public bool AddRowKeyColumn(int aColumnIndex, string aValue)
        {
            this.RowKeyColumns.Add(new TableColumnReference_Valued(aColumnIndex, aValue));
            return true;
        }
        /// <summary>
        /// The referencing kind.
        /// </summary>
        public enum TableRowReferenceKind
        {
            /// <summary>
            /// To an index.
            /// </summary>
            Index,
            /// <summary>
            /// To a name.
            /// </summary>
            Name
        }
    }
}
