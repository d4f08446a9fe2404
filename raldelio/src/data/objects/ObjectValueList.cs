/*
 * Pairs a list of string values with a database query object, serialized to XML with each value in
 * a value element under values. The Values getter never returns null: it recreates an empty list
 * when the field is null.
 */
namespace raldelio.data.objects
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using raldelio.data.database.query;

    [Serializable()]
    [XmlRoot(ElementName = "object.detail", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("ObjectValueList", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class ObjectValueList
    {
        private List<string> myValues = new List<string>();

        private DbDataQueryAdvanced mySelectQuery;

        /// <summary>
        /// Get-only, so XmlSerializer adds deserialized items to the existing list.
        /// </summary>
        [XmlArray("values")]
        [XmlArrayItem("value")]
        public List<string> Values
        {
            get
            {
                if (myValues == null)
                {
                    myValues = new List<string>();
                }


                return myValues;
            }
        }

        [Category("F4bz")]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

        public DbDataQueryAdvanced SelectQuery { get { return mySelectQuery; } set { mySelectQuery = value; } }

        public ObjectValueList()
        {

        }

        public ObjectValueList(List<string> someValues, DbDataQueryAdvanced aDbDataQueryAdvanced)
        {
            // Keeps the caller's list itself, not a copy; a null list becomes empty on the next
            // read of Values.
            myValues = someValues;
            mySelectQuery = aDbDataQueryAdvanced;
        }
    }
}
