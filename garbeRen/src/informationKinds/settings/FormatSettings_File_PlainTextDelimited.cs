/*
 * Settings for a delimited plain-text file, mapped to XML elements whose names are the keys the
 * plain-text reader asks its configuration for. The constructor sets the values that remain when
 * an element is absent, and CheckValidity reports empty required values.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using raldelio.data.settings;
using raldelio.data.strings;
using raldelio.system.tracking;

namespace garbeRen.informationKinds.settings
{
    [Serializable()]
    [XmlType(Namespace = "http://www.w3.org/2001/dkm.xsd", TypeName = "FormatFormatSettings_File_PlainTextDelimited")]
    [XmlRootAttribute("formatFormatSettings_File_PlainTextDelimited", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class FormatSettings_File_PlainTextDelimited : FormatSettings
    {
        [XmlElement("fieldDelimiter")]
        public string FieldDelimiter { get; set; }
        [XmlElement("textDelimiter")]
        public string TextDelimiter { get; set; }
        [XmlElement("encoding")]
        public string Encoding { get; set; }
        [XmlElement("hasHeader")]
        public bool HasHeader { get; set; }
        [XmlElement("isSizeFixed")]
        public bool IsSizeFixed { get; set; }
        [XmlElement("schemaVariantId")]
        public string SchemaVariantId { get; set; }

        /// <summary>
        /// FieldDelimiter starts as a real tab, which the reader uses unchanged; Encoding has no
        /// default, so CheckValidity flags it until set.
        /// </summary>
        public FormatSettings_File_PlainTextDelimited()
        {
            IsSizeFixed = false;
            SchemaVariantId = "*";
            TextDelimiter = "\"";
            FieldDelimiter = "\t";
            HasHeader = true;
            IsSizeFixed = false;
        }

        public override TaskLog CheckValidity()
        {
            TaskLog taskLog = new TaskLog();
            if (string.IsNullOrEmpty(Encoding))
            {
                taskLog.AddTaskError("Encoding missing.", TaskResult.TaskResultCriticality.Medium, "ext_docBird_wdl", "");
            }
            if (string.IsNullOrEmpty(FieldDelimiter))
            {
                taskLog.AddTaskError("Field delimiter missing.", TaskResult.TaskResultCriticality.Medium, "ext_docBird_wdl", "");
            }
            // An empty text delimiter is reported, so turning quoting off goes through the value
            // none, which the reader maps to no delimiter.
            if (string.IsNullOrEmpty(TextDelimiter))
            {
                taskLog.AddTaskError("Text delimiter missing.", TaskResult.TaskResultCriticality.Medium, "ext_docBird_wdl", "");
            }

            return taskLog;
        }
    }
}
