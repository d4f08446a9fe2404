/*
 * Enumerates kinds of information reference source, serialized under the lowercase XML type name
 * informationReferenceSourceKind; the default is None (0).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.references
{
    /// <summary>
    /// Types of information reference sources
    /// </summary>
    [Serializable]
    [XmlType("informationReferenceSourceKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationReferenceSourceKind {
        None,
        DkMScript,
        FormatedDkMScript,
        DynamicDataContext,
        XmlFile,
        XmlFileReferenceInDatabase,
        TextFile,
        TextFileReferenceInDatabase,
        Database,
        XmlString,
        TextString,
        EmbedResource,
        WebService,
        ReferenceSourceId,
        /// <summary>
        /// XmlSerializer writes member names, so renaming a member changes the XML it reads and
        /// writes.
        /// </summary>
        SourceId
    }
}
