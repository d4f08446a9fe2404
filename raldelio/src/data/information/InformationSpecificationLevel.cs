/*
 * Enumerates specification levels for XML serialization; the default is None (0).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.information
{
    /// <summary>
    /// Levels of specification of values
    /// </summary>
    [Serializable]
    [XmlType("InformationSpecificationLevel", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationSpecificationLevel {
        None,
        Application,
        Design,
        Configuration,
        Runtime,
        /// <summary>
        /// All is a separate member (5), not a combination of the others, since the enum has no
        /// Flags attribute.
        /// </summary>
        All
    }
}
