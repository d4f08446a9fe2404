using System;

namespace garbeRen.classes.crossReferences
{
    /// <summary>
    /// A table column reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlInclude(typeof(TableColumnReference_Valued))]
    [global::System.Xml.Serialization.XmlRootAttribute("tableColumnReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableColumnReference", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class TableColumnReference
    {
        /// <summary>
        /// Gets or sets the column index.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("columnIndex")]
        public int ColumnIndex {
            // Defaults to 0, so a reference with neither a name nor an index set points to column
            // 0.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("columnName")]
        public string ColumnName {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableColumnReference()
        {
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        /// <param name="aColumnName"></param>
        public TableColumnReference(string aColumnName)
        {
            // Naming a column sets only the name, so the index stays at 0 and is ignored.
            this.ColumnName = aColumnName;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        /// <param name="aColumnIndex"></param>
        public TableColumnReference(int aColumnIndex)
        {
            this.ColumnIndex = aColumnIndex;
        }
        /// <summary>
        /// Gets the reference kind of the instance.
        /// </summary>
        /// <returns></returns>
        public TableColumnReferenceKind GetKind()
        {
            // An empty name counts as no name and falls back to the index.
            if (string.IsNullOrEmpty(this.ColumnName))
            {
                return TableColumnReferenceKind.Index;
            }
            else
            {
                return TableColumnReferenceKind.Name;
            }
        }
        /// <summary>
        /// Gets the reference identifier.
        /// </summary>
        /// <returns></returns>
        public object GetIdentifier()
        {
            // Returns a boxed string or a boxed int, so callers must test the type before using
            // it.
            if (this.GetKind() == TableColumnReferenceKind.Name)
            {
                return this.ColumnName;
            }
            else
            {
                return this.ColumnIndex;
            }
        }
        /// <summary>
        /// The referencing kind.
        /// </summary>
        public enum TableColumnReferenceKind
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
