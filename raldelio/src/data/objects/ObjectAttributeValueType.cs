/*
 * Enumerates attribute value types for XML serialization.
 */
using System;
using System.Xml.Serialization;


namespace raldelio.data.objects
{
    [Serializable]
    [XmlType("ObjectAttributeValueType", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum ObjectAttributeValueType {
        /// <summary>
        /// Any is declared first, so it, not None, is the default value 0.
        /// </summary>
        Any,
        None,
        Text,
        Boolean,
        Date,
        Time,
        Integer,
        Number,
        Object,
        DateTime
    }
}
