/*
 * Holds a user's preferences (culture, theme, identifiers, dates) plus a list of attributes, and
 * reads or writes them as UTF-8 XML. SaveXml serializes a filtered clone, so only attributes
 * marked at the configuration level reach the file while the in-memory object keeps them all. Load
 * can first validate the file against an embedded schema and deserializes only when the supplied
 * log holds no errors, exceptions or warnings. Both methods report failures through a TaskLog
 * instead of throwing, and each sets CurrentFilePath only after success.
 */
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.serialization;
using raldelio.system.tracking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace pbl_bizLibSession_blb.classes.preferences
{
    [XmlRoot("user.preferences", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("UserPreferenceStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class UserPreferenceStatement : ObjectDetail
    {
        private string m_CurrentFilePath;
        private string m_UserId;
        private string m_ApplicationInstanceId;
        private string m_CreationDate;
        private string m_LastModificationDate;
        private string m_CurrentUICultureName;
        private string m_CurrentTheme;

        /// <summary>
        /// Not serialized; it records the path last loaded or successfully saved.
        /// </summary>
        [XmlIgnore]
        public string CurrentFilePath
        {
            get { return m_CurrentFilePath; }
            set { m_CurrentFilePath = value; }
        }

        [XmlElement("userId")]
        public string UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        [XmlElement("applicationInstanceId")]
        public string ApplicationInstanceId
        {
            get { return m_ApplicationInstanceId; }
            set { m_ApplicationInstanceId = value; }
        }

        [XmlElement("creationDate")]
        public string CreationDate
        {
            get { return m_CreationDate; }
            set { m_CreationDate = value; }
        }

        [XmlElement("lastModificationDate")]
        public string LastModificationDate
        {
            get { return m_LastModificationDate; }
            set { m_LastModificationDate = value; }
        }

        [XmlElement("currentUICultureName")]
        public string CurrentUICultureName
        {
            get { return m_CurrentUICultureName; }
            set { m_CurrentUICultureName = value; }
        }

        [XmlElement("currentTheme")]
        public string CurrentTheme
        {
            get { return m_CurrentTheme; }
            set { m_CurrentTheme = value; }
        }

        public UserPreferenceStatement()
        {
            CurrentFilePath = null;
        }

        /// <summary>
        /// The copy has its own attribute list holding the same attribute objects. CurrentFilePath
        /// is not copied, and a missing list becomes an empty one, so callers can always modify
        /// Attributes on the copy.
        /// </summary>
        public UserPreferenceStatement Clone()
        {
            return new UserPreferenceStatement()
            {
                ApplicationInstanceId = ApplicationInstanceId,
                CreationDate = CreationDate,
                CurrentTheme = CurrentTheme,
                CurrentUICultureName = CurrentUICultureName,
                Description = Description,
                LastModificationDate = LastModificationDate,
                UserId = UserId,
                Attributes = Attributes == null ? new List<ObjectAttribute>() : new List<ObjectAttribute>(Attributes)
            };
        }

        public TaskLog SaveXml(string aFilePath)
        {
            TaskLog taskLog = new TaskLog(TaskLog.LogMode.Manual);
            if (string.IsNullOrEmpty(aFilePath))
                return taskLog;
            StreamWriter textWriter = null;
            try
            {
                // Filtering a clone leaves this object's attribute list untouched.
                UserPreferenceStatement preferenceStatement = Clone();
                // Keeps only attributes whose value specification levels include Configuration;
                // all others are left out of the file.
                preferenceStatement.Attributes.RemoveAll(objectAttribute =>
                {
                    return !objectAttribute.ValueSpecificationLevels.Has(InformationSpecificationLevel.Configuration);
                });
                if (!Directory.Exists(Path.GetDirectoryName(aFilePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
                // The writer is assigned inside the call so the finally block can close it even
                // when serialization throws. Passing false overwrites any existing file.
                new XmlSerializer(preferenceStatement.GetType()).Serialize(textWriter = new StreamWriter(aFilePath, false, Encoding.UTF8), preferenceStatement);
                // Set only when serialization completes; after an exception the previous path
                // remains.
                CurrentFilePath = aFilePath;
            }
            catch (Exception ex)
            {
                taskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.VeryHigh, "dgd_base_wdl");
            }
            finally
            {
                if (textWriter != null)
                    textWriter.Close();
            }
            return taskLog;
        }

        /// <summary>
        /// Returns null on an empty path (logging nothing), on a missing file (logging an error),
        /// or when validation or deserialization fails. Checking the whole log means errors or
        /// warnings already in aLoadTaskLog before the call also stop deserialization.
        /// </summary>
        public static UserPreferenceStatement Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            UserPreferenceStatement preferenceStatement = null;
            if (string.IsNullOrEmpty(aFilePath))
                return null;
            if (!File.Exists(aFilePath))
            {
                aLoadTaskLog.AddTaskError("User preference file not found.", TaskResult.TaskResultCriticality.VeryHigh, "", "Could not find the user preference file.");
                return null;
            }
            StreamReader streamReader = null;
            try
            {
                if (aIsCheckXml)
                {
                    XDocument xdocument;
                    // The document is parsed with DTD processing prohibited and no resolver, so a
                    // file that contains a DTD makes parsing throw into the catch below.
                    using (XmlReader xmlReader = XmlReader.Create(aFilePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        xdocument = XDocument.Load(xmlReader);
                    XmlSchemaSet xmlSchemaSet = null;
                    XsdLoader.LoadXmlSchemaSet((xmlSchemaSet = new XmlSchemaSet()), Assembly.Load("raldelio"), new List<string>()
          {
            "dgd_base_wdl.data.xsd.PreferenceStatement.xsd"
          });
                    // Each schema violation adds its own error to the log instead of throwing,
                    // which is what the check below relies on.
                    xdocument.Validate(xmlSchemaSet, (aSender, aValidationEvent) => aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", aValidationEvent.Message));
                }
                if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    // The stream reader is held in a variable so the finally block can close it;
                    // the file is read a second time here, separately from validation.
                    preferenceStatement = (UserPreferenceStatement)new XmlSerializer(typeof(UserPreferenceStatement)).Deserialize(XmlReader.Create(streamReader = new StreamReader(aFilePath, Encoding.UTF8)));
                    if (preferenceStatement != null)
                        preferenceStatement.CurrentFilePath = aFilePath;
                }
            }
            catch (Exception ex)
            {
                aLoadTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Close();
            }
            return preferenceStatement;
        }
    }
}
