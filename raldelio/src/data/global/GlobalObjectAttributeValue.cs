/*
 * Holds one key/label pair of a multilingual attribute, serialized as two XML attributes, with a
 * one-line text form and a copy.
 */
namespace raldelio.data.global
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// One label of a GlobalObjectAttribute, under its key (a culture name, or '*').
    /// </summary>
    [Serializable()]
    [XmlType("GlobalObjectAttributeValue", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class GlobalObjectAttributeValue
    {
        private string myKey;
        private string myLabel;

        [XmlAttribute("key")]
        public string Key
        {
            get { return myKey; }
            set { myKey = value; }
        }

        [XmlAttribute("label")]
        public string Label
        {
            get { return myLabel; }
            set { myLabel = value; }
        }

        public GlobalObjectAttributeValue() { }

        public GlobalObjectAttributeValue(string aKey, string aLabel)
        {
            myKey = aKey;
            myLabel = aLabel;
        }

        public string GetTextNode(string aNodeName, string aIndent)
        {
            // With node "label", indent "\t", key "fr" and label "Bonjour", this gives
            // "\tlabel:add.value:fr=Bonjour\n". A null key or label adds nothing between the
            // separators.
            return aIndent + aNodeName + ":add.value:" + myKey + "=" + myLabel + "\n";
        }

        public GlobalObjectAttributeValue Clone()
        {
            // Both fields are strings, so a new instance with the same two values is a full copy.
            return new GlobalObjectAttributeValue(myKey, myLabel);
        }
    }
}
