using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.serialization;
using raldelio.system.tracking;
using cor_runtime_wdl.application.actions;


namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// Stores the Actions execution order.
    /// </summary>
    [XmlRoot(ElementName = "bpmActionExecutionOrder", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("BpmActionExecutionOrder", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class BpmActionExecutionOrder : BaseObject
    {
        #region "n-n" Fields

        /// <summary>
        /// The Action execution priority
        /// </summary>
        private ActionPriority myPriority = ActionPriority.High;

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        [XmlElement("priority")]
        public ActionPriority Priority
        {
            // Defaults to High, both for new instances and when a loaded file has no priority
            // element.
            get { return myPriority; }
            set { this.myPriority = value; }
        }


        /// <summary>
        /// The engine executor instance
        /// </summary>
        private string myEngineInstanceName = null;

        /// <summary>
        /// Gets or sets the name of the engine instance.
        /// </summary>
        /// <value>
        /// The name of the engine instance.
        /// </value>
        [XmlElement("engineInstanceName")]
        public string EngineInstanceName
        {
            get { return myEngineInstanceName; }
            set { this.myEngineInstanceName = value; }
        }

        /// <summary>
        /// The Action owner's identifier
        /// </summary>
        private string myOwner = null;

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        [XmlElement("owner")]
        public string Owner
        {
            get { return this.myOwner; }
            set { this.myOwner = value; }
        }

        /// <summary>
        /// The reference to the Business Project
        /// </summary>
        private InformationReference myBusinessProjectReference = null;

        /// <summary>
        /// Gets or sets the Business Project reference.
        /// </summary>
        /// <value>
        /// The Business Project reference.
        /// </value>
        [XmlElement("projectReference")]
        public InformationReference ProjectReference
        {
            get { return myBusinessProjectReference; }
            set { myBusinessProjectReference = value; }
        }

        /// <summary>
        /// The user action profile
        /// </summary>
        private BpmActionProfile myUserActionProfile = null;

        /// <summary>
        /// Gets or sets the user action profile.
        /// </summary>
        /// <value>
        /// The user action profile.
        /// </value>
        [XmlElement("userActionProfile")]
        public BpmActionProfile UserActionProfile
        {
            get { return myUserActionProfile; }
            set { this.myUserActionProfile = value; }
        }

        #endregion "n-n" Fields

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public BpmActionExecutionOrder() : base()
        {
        }

        #endregion Constructor

        #region Actions.xml operations

        /// <summary>
        /// Saves this execution order to the specified file
        /// </summary>
        /// <param name="aFilePath">The path of the file to write</param>
        /// <returns>the tracking information</returns>
        public virtual TaskLog Save(string aFilePath)
        {
            // Failures are never thrown to the caller. They end up in this log as warnings, so
            // callers must inspect it to know whether the file was written.
            var aTaskLog = new TaskLog(TaskLog.LogMode.Manual);

            // With a null or empty path nothing is written and the returned log stays empty.
            if (!string.IsNullOrEmpty(aFilePath))
            {
                StreamWriter streamWriter = null;

                try
                {
                    // Missing parent folders are created so that a first save into a new location
                    // succeeds.
                    if (!Directory.Exists(Path.GetDirectoryName(aFilePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
                    }

                    // GetType() rather than the declared type, so an instance of a derived class
                    // is written with its own members as well.
                    XmlSerializer xmlSerializer = new XmlSerializer(GetType());

                    // The false argument overwrites any existing file instead of appending. The
                    // UTF-8 encoding writes a byte order mark ahead of the XML.
                    streamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
                    xmlSerializer.Serialize(streamWriter, this);
                }
                catch (Exception exc)
                {
                    aTaskLog.AddTaskException(exc, TaskResult.TaskResultCriticality.Low, "dgd_base_wdl");
                }
                finally
                {
                    // The writer is still null when the failure happened before the file was
                    // opened.
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }
                }
            }
            return aTaskLog;
        }

        /// <summary>
        /// Loads an Action execution order from the specified file.
        /// </summary>
        /// <param name="aFilePath">A path to the execution order file</param>
        /// <param name="aIsCheckXml">Whether the file is validated against its schema</param>
        /// <param name="aLoadTaskLog">The log receiving the load problems</param>
        public static BpmActionExecutionOrder Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            // Stays null on every path that does not reach a successful deserialization.
            BpmActionExecutionOrder aActionExecutionOrder = null;

            // A null or empty path returns null without adding anything to the log.
            if (string.IsNullOrEmpty(aFilePath) == false)
            {
                //if the file doesn't exist then return null
                if (File.Exists(aFilePath) == false)
                {
                    aLoadTaskLog.AddTaskError("Action order file not found.", TaskResult.TaskResultCriticality.Low, "", "Could not find the execution order file.");
                    return null;
                }
                StreamReader streamReader = null;
                try
                {
                    // With checking off, a malformed file shows up only as the exception from
                    // deserialization below.
                    if (aIsCheckXml)
                    {
                        XDocument aXDocument = XDocument.Load(aFilePath);
                        XmlSchemaSet aXmlSchemaSet = null;

                        aXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(aXmlSchemaSet, Assembly.Load("raldelio"),
                            new System.Collections.Generic.List<string> { 
                                "dgd_base_wdl.data.xsd.BpmActionExecutionOrder.xsd"
                            });

                        // Because a handler is given, schema problems do not throw. Each one is
                        // added to the log as a separate warning and validation carries on.
                        aXDocument.Validate(aXmlSchemaSet, (o, e) =>
                        {
                            aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.Low, "", e.Message);
                        });
                    }

                    // This tests the whole log passed in, so an error or warning it already held
                    // before this call also stops the load, and null is returned.
                    if (aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings() == false)
                    {
                        XmlSerializer objXmlSerializer = new XmlSerializer(typeof(BpmActionExecutionOrder));
                        streamReader = new StreamReader(aFilePath, Encoding.UTF8);
                        aActionExecutionOrder = (BpmActionExecutionOrder)objXmlSerializer.Deserialize(XmlReader.Create(streamReader));
                    }
                }
                catch (Exception exc)
                {
                    // Reading, parsing and deserialization failures are logged as warnings; the
                    // method does not rethrow them.
                    aLoadTaskLog.AddTaskException(exc, TaskResult.TaskResultCriticality.Low, "");
                }
                finally
                {
                    if (streamReader != null)
                    {
                        streamReader.Close();
                    }
                }
            }
            return aActionExecutionOrder;
        }

        #endregion Actions.xml operations
    }
}
