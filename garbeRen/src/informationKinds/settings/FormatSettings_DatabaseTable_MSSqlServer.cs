/*
 * Settings for a SQL Server database table format, mapped to and from XML under the element names
 * in its attributes; its only member is the path of an XSD file, held as a public field.
 */
using System;
using System.Xml.Serialization;

using raldelio.data.settings;
using raldelio.data.strings;
using raldelio.system.tracking;

namespace garbeRen.informationKinds.settings
{
    [Serializable()]
    [XmlType(Namespace = "http://www.w3.org/2001/dkm.xsd", TypeName = "FormatFormatSettings_File_DatabaseTable_MSSqlServer")]
    [XmlRootAttribute("formatFormatSettings_File_DatabaseTable_MSSqlServer", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class FormatSettings_DatabaseTable_MSSqlServer : FormatSettings
    {
        [XmlElement("xsdFilePath")]
        public string XsdFilePath;
    }
}
