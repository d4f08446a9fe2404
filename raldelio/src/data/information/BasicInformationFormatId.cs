/*
 * Enumerates information format identifiers, serialized under the XML type
 * BasicInformationFormatId; the default is None (0).
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.information
{
    /// <summary>
    /// XmlSerializer writes these members by name, so renaming one changes the XML it reads and
    /// writes.
    /// </summary>
    [Serializable]
    [XmlType("BasicInformationFormatId", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum BasicInformationFormatId
    {
        None,
        File_PlainTextDelimited,
        File_Xml,
        File_Word,
        File_Excel,
        Message_Basic,
        Form_Basic,
        Form_Questionnaire,
        Jpeg,
        Gif,
        DatabaseTable_MSSqlServer,
        DatabaseTable_Oracle,
        DatabaseTable_MySql,
        DatabaseTable_PostgreSql
    }
}
