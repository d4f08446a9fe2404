/*
 * Enumerates inheritance levels None, Heritable and Inherited; XML serialization writes member
 * names, and the default is None.
 */
using System;
using System.Xml.Serialization;

namespace raldelio.data.information
{
    [Serializable]
    [XmlType("InformationInheritanceLevel", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationInheritanceLevel {
        None,
        Heritable,
        Inherited,
    }
}
