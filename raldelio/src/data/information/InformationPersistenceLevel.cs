/*
 * Enumerates persistence levels under the XML type InformationPersistenceKind; having no None
 * member, its default is Persistent (0).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.information
{
    [Serializable]
    [XmlType("InformationPersistenceKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationPersistenceLevel {
        Persistent,
        SessionPersistent,
        Temporary
    }
}
