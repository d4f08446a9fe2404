/*
 * Settings for an XML file format, serialized to XML under the given names, holding only the path
 * of an XSD file as a public field.
 */
using System;
using System.Xml.Serialization;

using raldelio.data.settings;
using raldelio.data.strings;
using raldelio.system.tracking;

namespace garbeRen.informationKinds.settings
{
    [Serializable()]
    [XmlType(Namespace = "http://www.w3.org/2001/dkm.xsd", TypeName = "FormatFormatSettings_File_Xml")]
    [XmlRootAttribute("formatFormatSettings_File_Xml", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class FormatSettings_File_Xml : FormatSettings
    {
        [XmlElement("xsdFilePath")]
        public string XsdFilePath;
    }
}
