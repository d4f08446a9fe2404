/*
 * Enumerates requirement levels from None (0, the default) through NotPossible and Possible to
 * Required (3).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.information
{
    [Serializable]
    [XmlType("InformationRequirementLevel", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationRequirementLevel {
        None,
        NotPossible,
        Possible,
        Required
    }
}
