/*
 * Settings for an Excel file format, serialized as XML: a version string, a sheet name and a
 * header flag. FromInformationCarrier takes them from a carrier's configuration, and CheckValidity
 * reports what is missing.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using raldelio.data.information;
using raldelio.data.settings;
using raldelio.data.strings;
using raldelio.system.tracking;

namespace garbeRen.informationKinds.settings
{
    [Serializable()]
    [XmlType(Namespace = "http://www.w3.org/2001/dkm.xsd", TypeName = "FormatFormatSettings_File_Excel")]
    [XmlRootAttribute("formatFormatSettings_File_Excel", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class FormatSettings_File_Excel : FormatSettings
    {
        public enum ExcelVersions
        {
            /// <summary>
            /// Version is kept as a string, so its values are not tied to these members here.
            /// </summary>
            _2003,
            _2007,
        }

        [XmlElement("version")]
        public string Version { get; set; }
        [XmlElement("sheetName")]
        public string SheetName { get; set; }
        [XmlElement("hasHeader")]
        public bool HasHeader { get; set; }

        /// <summary>
        /// The Excel settings of the carrier's configuration, or null when it has none.
        /// </summary>
        public static FormatSettings_File_Excel FromInformationCarrier(InformationCarrier aInformationCarrier)
        {
            return aInformationCarrier.Configuration == null ? null : aInformationCarrier.Configuration.GetSettingsObject() as FormatSettings_File_Excel;
        }

        /// <summary>
        /// Each empty value adds its own medium error to a fresh log, so an empty log means Version
        /// and SheetName are both set; HasHeader, a bool, always has a value.
        /// </summary>
        public override TaskLog CheckValidity()
        {
            TaskLog taskLog = new TaskLog();
            if (string.IsNullOrEmpty(Version))
            {
                taskLog.AddTaskError("Version missing.", TaskResult.TaskResultCriticality.Medium, "ext_docBird_wdl", "");
            }
            if (string.IsNullOrEmpty(SheetName))
            {
                taskLog.AddTaskError("Sheet name missing.", TaskResult.TaskResultCriticality.Medium, "ext_docBird_wdl", "");
            }
            return taskLog;
        }
    }
}
