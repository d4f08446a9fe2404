/*
 * Enumerates information kind identifiers for XML serialization; the default is None (0).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.information
{
    [Serializable]
    [XmlType("BasicInformationKindId", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum BasicInformationKindId {
        None,
        /// <summary>
        /// XmlSerializer writes member names, so renaming a member changes the XML.
        /// </summary>
        Text_Unstructured,
        Text_Bidimentional,
        Text_Multidimentional,
        DataMapping_Bidimentional,
        DataMapping_Multidimentional,
        CrossReferenceStatement_Table
    }
}
