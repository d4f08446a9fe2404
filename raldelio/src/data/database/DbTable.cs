/*
 * Holds a table's name together with the data module it belongs to, as a settable pair that the
 * XmlSerializer can read and write under a dbTable root element.
 */
using System;
using System.Xml.Serialization;


namespace raldelio.data.database
{
    [Serializable()]
    [XmlRoot(ElementName = "dbTable", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
    [XmlType(Namespace = "http://www.w3.org/2001/galdevio.xsd", TypeName = "DbTable")]
    public class DbTable
    {
        #region Properties

        /// <summary>
        /// Both values start as null and nothing here checks them, so a table deserialized without
        /// either element keeps null.
        /// </summary>
        private string myDataModule = null;
        
        public string DataModule
        {
            get { return myDataModule; }
            set { myDataModule = value;}
        }

        private string myName = null;

        public string Name
        {
            get { return myName; }
            set { myName = value; }
        }

        #endregion Properties
    }
}
