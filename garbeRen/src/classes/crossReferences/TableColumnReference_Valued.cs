using System;

namespace garbeRen.classes.crossReferences
{
    /// <summary>
    /// A table column reference.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlRootAttribute("tableColumnReference_Valued", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [global::System.Xml.Serialization.XmlTypeAttribute("TableColumnReference_Valued", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class TableColumnReference_Valued : TableColumnReference
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("value")]
        public string Value {
            get;
            set;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        public TableColumnReference_Valued()
            : base()
        {
            // A value defaults to an empty string rather than null, although the constructors
            // below can still pass null.
            this.Value = "";
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        /// <param name="aColumnName"></param>
        public TableColumnReference_Valued(string aColumnName, string aColumnValue)
            : this()
        {
            // Chaining to this() first sets the empty default, which is then overwritten.
            this.ColumnName = aColumnName;
            this.Value = aColumnValue;
        }
        /// <summary>
        /// Constructs the instance.
        /// </summary>
        /// <param name="aColumnIndex"></param>
        public TableColumnReference_Valued(int aColumnIndex, string aColumnValue)
            : this()
        {
            this.ColumnIndex = aColumnIndex;
            this.Value = aColumnValue;
        }
    }
}
