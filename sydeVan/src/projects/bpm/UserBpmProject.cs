/*
 * Holds a BPM project's action profile statements and option profile statements, and writes them
 * to and reads them from XML with XmlSerializer. Both lists are keyed without regard to case,
 * action statements by ActionId and option statements by Name, and the Add methods replace any
 * entry with the same key. Load can validate the file against an embedded XSD, and it deserializes
 * only when the supplied log holds no errors. Save and Load set FilePath when they succeed, so a
 * later Save with no argument writes back to that file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.data.serialization;
using raldelio.system.tracking;
using raldelio.system.tasks;
using cor_runtime_wdl.application.options;
using pbl_bizLibBpm_blb.classes.actions;
using System.Linq;

namespace sydeVan.projects.bpm
{
    public class UserBpmProject : BaseObject
    {
        #region Properties

        /// <summary>
        /// Excluded from XML through the XmlIgnore property. It is empty until Save or Load sets
        /// it, and it is Save's default target.
        /// </summary>
        string myFilePath = "";

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        [XmlIgnore]
        public string FilePath
        {
            get
            {
                return myFilePath;
            }

            set
            {
                myFilePath = value;
            }
        }

        List<BpmActionProfileStatement> myActionProfileStatements = new List<BpmActionProfileStatement>();

        /// <summary>
        /// These attributes give the layout
        /// &lt;actionProfile.statements&gt;&lt;statement&gt;…&lt;/statement&gt;&lt;/actionProfile.statements&gt;,
        /// which Load checks against the embedded schema when validation is requested.
        /// </summary>
        [XmlArrayItem("statement")]
        [XmlArray("actionProfile.statements")]
        public List<BpmActionProfileStatement> ActionProfileStatements
        {
            get
            {
                return myActionProfileStatements;
            }

            set
            {
                myActionProfileStatements = value;
            }
        }

        List<UserOptionProfileStatement> myOptionProfileStatements = new List<UserOptionProfileStatement>();

        /// <summary>
        /// Same layout rule as the action statements, using the element name
        /// optionProfile.statements.
        /// </summary>
        [XmlArray("optionProfile.statements")]
        [XmlArrayItem("statement")]
        public List<UserOptionProfileStatement> OptionProfileStatements
        {
            get
            {
                return myOptionProfileStatements;
            }

            set
            {
                myOptionProfileStatements = value;
            }
        }

        #endregion

        #region Helper

        public BpmActionProfileStatement GetActionProfileStatementWithActionId(string aActionId)
        {
            if (aActionId == null)
            {
                return null;
            }

            // Returns the first entry whose ActionId matches without regard to case, or null.
            // Entries with a null ActionId never match.
            return myActionProfileStatements.FirstOrDefault(a => a.ActionId != null && a.ActionId.ToLower() == aActionId.ToLower());
        }

        public bool HasActionProfileStatementWithActionId(string aActionId)
        {
            // An empty id returns false here without a search, whereas the getter above would
            // still compare "" against entries with an empty ActionId.
            if (string.IsNullOrEmpty(aActionId))
            {
                return false;
            }

            return myActionProfileStatements.Any(a => a.ActionId != null && a.ActionId.ToLower() == aActionId.ToLower());
        }

        public UserOptionProfileStatement GetOptionProfileStatementWithName(string aName)
        {
            UserOptionProfileStatement lToReturn;


            if (aName == null)
            {
                return null;
            }

            lToReturn = myOptionProfileStatements.FirstOrDefault(a => a.Name != null && a.Name.ToLower() == aName.ToLower());

            // When no entry matches, a new statement named aName is returned but not stored. Any
            // non-null name therefore yields a non-null result, and only AddOptionProfileStatement
            // puts it in the list.
            if (lToReturn == null)
            {
                lToReturn = new UserOptionProfileStatement();
                lToReturn.Name = aName;
            }

            return lToReturn;
        }

        public UserOptionProfileStatement GetDefaultOptionProfileStatement()
        {
            // Resolves the statement named "default", which is either the stored entry or a new,
            // unstored one.
            return GetOptionProfileStatementWithName("default");
        }

        public bool HasOptionProfileStatementWithName(string aName)
        {
            if (string.IsNullOrEmpty(aName))
            {
                return false;
            }

            return myOptionProfileStatements.Any(a => a.Name != null && a.Name.ToLower() == aName.ToLower());
        }

        /// <summary>
        /// Adds the action profile statement.
        /// </summary>
        /// <param name="aActionProfileStatement">A action profile statement.</param>
        public void AddActionProfileStatement(BpmActionProfileStatement aActionProfileStatement)
        {
            if (aActionProfileStatement == null)
            {
                return;
            }

            // Statements without an ActionId are ignored and not added.
            if (aActionProfileStatement.ActionId == null)
            {
                return;
            }

            // Entries with the same id are removed first, ignoring case. Adding "Act1" and then
            // "ACT1" leaves only the second.
            myActionProfileStatements.RemoveAll(a => a.ActionId != null && a.ActionId.ToLower() == aActionProfileStatement.ActionId.ToLower());

            myActionProfileStatements.Add(aActionProfileStatement);
        }

        /// <summary>
        /// Gets a option profile statement identified by the given name.
        /// </summary>
        public UserOptionProfileStatement AddOptionProfileStatement(string aName = "default")
        {
            if (aName == null)
            {
                // A null name is treated as "default".
                aName = "default";
            }

            UserOptionProfileStatement lToReturn = GetOptionProfileStatementWithName(aName);
            if (lToReturn == null || lToReturn.Name == null)
            {
                return lToReturn;
            }

            // The matching entry is removed and the returned statement is appended. When it was
            // already stored, the same object is moved to the end: with [default, x], calling
            // AddOptionProfileStatement("DEFAULT") leaves [x, default].
            myOptionProfileStatements.RemoveAll(a => a.Name != null && a.Name.ToLower() == lToReturn.Name.ToLower());

            myOptionProfileStatements.Add(lToReturn);

            return lToReturn;
        }

        #endregion

        #region File Related

        /// <summary>
        /// Saves the specified a file path.
        /// </summary>
        /// <param name="aFilePath">A file path.</param>
        public TaskLog Save(string aFilePath = null)
        {
            // Failures are recorded in this returned log instead of being thrown.
            TaskLog lSaveTaskLog = new TaskLog();

            //Check input
            if (aFilePath == null)
            {
                // A null path falls back to FilePath. If FilePath is still empty, the StreamWriter
                // constructor throws, and the exception lands in the log.
                aFilePath = FilePath;
            }

            //Save file
            StreamWriter lStreamWriter = null;
            try
            {
                // Serializing the runtime type means members of a derived class are written too.
                XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                // The file is overwritten, not appended, and written as UTF-8.
                lStreamWriter = new System.IO.StreamWriter(aFilePath, false, System.Text.Encoding.UTF8);
                lXmlSerializer.Serialize(lStreamWriter, this);
                lStreamWriter.Close();

                //Reset the value
                FilePath = aFilePath;
            }
            catch (Exception lEx)
            {
                // On failure, FilePath keeps its previous value because the assignment after
                // serialization is not reached.
                lSaveTaskLog.AddTaskException(lEx, TaskResult.TaskResultCriticality.Medium, "sydeVan");
            }
            finally
            {
                // Closes the writer on the path where serialization throws before the Close inside
                // try runs.
                if (lStreamWriter != null)
                {
                    lStreamWriter.Close();
                }
            }

            return lSaveTaskLog;
        }

        /// <summary>
        /// Loads the specified a file path.
        /// </summary>
        /// <param name="aFilePath">A file path.</param>
        /// <param name="aIsCheckXml">if set to <c>true</c> [a is check XML].</param>
        /// <param name="aLoadTaskLog">A load task log.</param>
        /// <returns></returns>
        public static UserBpmProject Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            // Stays null when validation fails, when the log already holds errors, or when an
            // exception occurs.
            UserBpmProject lProject = null;

            StreamReader lTreamReader = null;
            try
            {
                if (aIsCheckXml == true)
                {
                    // Load xml
                    XDocument lXDocument;
                    // With DTD processing prohibited, a file that contains a DTD makes the reader
                    // throw, and that is logged through the catch below.
                    using (XmlReader lXmlReader = XmlReader.Create(aFilePath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit }))
                    {
                        lXDocument = XDocument.Load(lXmlReader);
                    }

                    // Load schame
                    XmlSchemaSet lXmlSchemaSet = null;
                    // The schema is read from the resource with this name in the executing
                    // assembly.
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, System.Reflection.Assembly.GetExecutingAssembly(), new List<string>() { "sydeVan.data.xsd.BpmProject_Ecm.xsd" });

                    // Check valid one by one
                    lXDocument.Validate(lXmlSchemaSet, (object sender, ValidationEventArgs aArgs) =>
                        {
                            // Each validation problem adds its own error entry, so one file can
                            // produce several messages.
                            aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.Medium, "", aArgs.Message);
                        });
                }

                // Serialize
                if (aLoadTaskLog.HasTaskErrorsOrExceptions() == false)
                {
                    // Deserialization is skipped if aLoadTaskLog holds any error or exception,
                    // including entries the caller added before this call.
                    XmlSerializer lXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(UserBpmProject));

                    // The file is opened again for deserialization, separately from the XDocument
                    // used for validation.
                    lTreamReader = new StreamReader(aFilePath);
                    lProject = (UserBpmProject)lXmlSerializer.Deserialize(XmlReader.Create(lTreamReader));
                    if (lProject != null)
                    {
                        lProject.FilePath = aFilePath;
                    }
                }
            }
            catch (Exception lEx)
            {
                // Any failure, such as a missing file, malformed XML or a schema problem, becomes
                // an exception entry, and null is returned.
                aLoadTaskLog.AddTaskException(lEx, TaskResult.TaskResultCriticality.Medium, "");
            }
            finally
            {
                if (lTreamReader != null)
                {
                    lTreamReader.Close();
                }
            }

            return lProject;
        }

        #endregion
    }
}
