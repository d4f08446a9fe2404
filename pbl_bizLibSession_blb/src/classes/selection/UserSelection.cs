/*
 * UserSelection records one selection under a key name, with a timestamp, label, persistence level
 * and a set of id name/value pairs. Each pair is held as a text attribute of an ObjectDetail. XML
 * serialization writes every public property except the live SelectedObject. The parameterless
 * constructor serves the serializer and leaves the date unset.
 */
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.script;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace pbl_bizLibSession_blb.classes.selection
    {
    [Serializable]
    public class UserSelection
        {
        [XmlElement("persistenceLevel")]
        public InformationPersistenceLevel PersistenceLevel { get { return myPersistenceLevel; } set { myPersistenceLevel = value; } }
        [XmlElement("date")]
        public string Date { get { return myDate; } set { myDate = value; } }
        [XmlElement("keyName")]
        public string KeyName { get { return myKeyName; } set { myKeyName = value; } }
        [XmlElement("label")]
        public string Label { get { return myLabel; } set { myLabel = value; } }
        [XmlElement("ids")]
        public ObjectDetail IdDetail { get { return myIdDetail; } set { myIdDetail = value; } }
        /// <summary>
        /// Not serialized, so it is null after the object is read back from XML.
        /// </summary>
        [XmlIgnore]
        public object SelectedObject { get { return mySelectedObject; } set { mySelectedObject = value; } }
        private string myDate;
        private string myKeyName;
        private string myLabel;
        private ObjectDetail myIdDetail = new ObjectDetail ();
        private object mySelectedObject;
        private InformationPersistenceLevel myPersistenceLevel;
        public UserSelection ()
            {
            }
        public UserSelection (string aKeyName)
            {
            myKeyName = aKeyName;
            // This fixed-width local-time format sorts as text in time order.
            myDate = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss.fff");
            }
        /// <summary>
        /// Each row is read as name, value from its first two entries. For example, {{"id","42"}}
        /// adds id=42, and a row with fewer than two entries throws.
        /// </summary>
        public UserSelection (string aKeyName,string[][] aIdTable)
            {
            myKeyName = aKeyName;
            myDate = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss.fff");
            for (int I = 0; I < aIdTable.Count (); I += 1)
                {
                AddObjectID (aIdTable[I][0],aIdTable[I][1]);
                }
            }
        public UserSelection (string aKeyName,object aObject)
            {
            myDate = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss.fff");
            myKeyName = aKeyName;
            mySelectedObject = aObject;
            }
        public void AddObjectID (string aName,string aValue)
            {
            myIdDetail.AddAttribute (aName,aValue,ObjectAttributeValueType.Text);
            }
        public string GetIdValue (string aName)
            {
            // The id is read back as a literal expression.
            return myIdDetail.GetAttributeStringValue (aName,DataExpressionKind.Literal,null,null);
            }
        }
    }
