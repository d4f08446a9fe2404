using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.system.tracking;

namespace cor_runtime_wdl.application.options
{
    /// <summary>
    /// The options of an application (or of a local application's dynamic options): an object
    /// detail whose attributes are the options, plus the default theme and UI culture.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "application.options", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("ApplicationOptionStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class ApplicationOptionStatement : ObjectDetail
    {
        private string myDefaultTheme = "";
        private string myDefaultUICultureName = "";

        [XmlElement("defaultTheme")]
        public string DefaultTheme
        {
            get { return myDefaultTheme; }
            set { myDefaultTheme = value; }
        }

        [XmlElement("defaultUICultureName")]
        public string DefaultUICultureName
        {
            get { return myDefaultUICultureName; }
            set { myDefaultUICultureName = value; }
        }

        /// <summary>
        /// Loads the statement from its XML file. A missing or unreadable file gives null and an
        /// error in the log; aIsCheckXml is kept for the callers' form (no schema is checked).
        /// </summary>
        public static ApplicationOptionStatement Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
            {
                aLoadTaskLog?.AddTaskError("Option file not found.", TaskResult.TaskResultCriticality.High, "", "Could not find the option file '" + aFilePath + "'.");
                return null;
            }
            try
            {
                using (StreamReader lReader = new StreamReader(aFilePath, Encoding.UTF8))
                {
                    return (ApplicationOptionStatement)new XmlSerializer(typeof(ApplicationOptionStatement)).Deserialize(XmlReader.Create(lReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                }
            }
            catch (Exception e)
            {
                aLoadTaskLog?.AddTaskException(e, TaskResult.TaskResultCriticality.High, "", "Loading the options from '" + aFilePath + "'.");
                return null;
            }
        }
    }
}
