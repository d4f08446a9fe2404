/*
 * Keeps a user's selections in one list, each tagged with a key name and a persistence level, and
 * saves them to or loads them from an XML file. The Select overloads first remove any entry with
 * the same level and the same key (ignoring case), then append the new one. GetSelection,
 * HasSelection and RemoveSelection match entries by that same rule. Save serializes the statement,
 * which writes only the Persistent entries exposed by SelectedObjects. Load can validate the file
 * against an XSD schema before deserializing it, and reports every problem into the task log the
 * caller passes in.
 */
using raldelio.business.entities;
using raldelio.business.universe;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.serialization;
using raldelio.system.assembly;
using raldelio.system.tracking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace pbl_bizLibSession_blb.classes.selection
{
    /// <summary>
    /// Handles user selections.
    /// </summary>
    [XmlRootAttribute("userSelectionStatement", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false), XmlTypeAttribute("UserSelectionStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class UserSelectionStatement
    {
        #region Character strings

        [XmlArrayItemAttribute("selectedObject")]
        [XmlArrayAttribute("selectedObjects")]
        public UserSelection[] SelectedObjects 
        {
            // Only persistent selections are exposed here. The getter returns a new array, so
            // changes to it do not reach the statement, while the setter (which loading an .aus
            // file goes through) replaces the whole list.
            get { return myObjectSelections.Where(UserSelection => UserSelection.PersistenceLevel == InformationPersistenceLevel.Persistent).ToArray(); }
            set { myObjectSelections = new List<UserSelection>(value); }
        }
        #endregion

        #region Declarations

        /// <summary>
        /// Holds selections at every persistence level. The Select paths keep at most one entry per
        /// level and key (ignoring case). The SelectedObjects setter copies in whatever the file
        /// holds without that check, and lookups then return the first match.
        /// </summary>
        private List<UserSelection> myObjectSelections=new List<UserSelection>();
        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new user selection statement.
        /// </summary>
        public UserSelectionStatement()
        {
            // XmlSerializer needs this parameterless constructor to build the instance before it
            // fills SelectedObjects on load.
            myObjectSelections = new List<UserSelection>();
        }

        #endregion

        #region Select
        #region object
        /// <summary>
        /// Selects an object.
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, BasicBusinessEntity aBasicBusinessEntity)
        {
            // The key is the entity's ToString() text. A null entity throws a
            // NullReferenceException here before any lookup happens.
            return Select(aPersistenceLevel, aBasicBusinessEntity.ToString());
        }

        /// <summary>
        /// Selects an object.
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            UserSelection lUserSelection;
            if (aKeyName != null)
            {
                // Replaces an earlier selection of the same level and key, compared in lowercase.
                // For example, selecting "Client" at Session removes "client" at Session but
                // leaves "client" at Persistent alone.
                myObjectSelections.RemoveAll(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower());
                // The new entry keeps the key's casing exactly as given.
                lUserSelection = new UserSelection(aKeyName);
            }
            else
            {
                // A null key changes nothing and returns null, so callers must check the result.
                return null;
            }

            lUserSelection.PersistenceLevel = aPersistenceLevel;

            // New entries go to the end, so the list stays in selection order.
            myObjectSelections.Add(lUserSelection);

            return lUserSelection;
        }
        #endregion

        #region StringTable
        /// <summary>
        /// Selects a string table.
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, BasicBusinessEntity aBasicBusinessEntity, string[][] aStringTable)
        {
            // Same key rule as the object overload, with a string table attached to the selection.
            return Select(aPersistenceLevel, aBasicBusinessEntity.ToString(), aStringTable);
        }

        /// <summary>
        /// Selects a string table.
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, string aKeyName, string[][] aStringTable)
        {
            UserSelection lUserSelection;
            if (aKeyName != null)
            {
                // Same replace-then-append rule as the plain object overload, so a string table
                // replaces any selection of the same level and key, whatever kind that selection
                // was.
                myObjectSelections.RemoveAll(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower());
                lUserSelection = new UserSelection(aKeyName, aStringTable);
            }
            else
            {
                return null;
            }

            lUserSelection.PersistenceLevel = aPersistenceLevel;
            myObjectSelections.Add(lUserSelection);

            return lUserSelection;
        }
        #endregion

        #region SelectedObject
        /// <summary>
        /// Selected any object with a .ToString()
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, BasicBusinessEntity aBasicBusinessEntity, object aObject)
        {
            return Select(aPersistenceLevel, aBasicBusinessEntity.ToString(), aObject);
        }

        /// <summary>
        /// Selected any object with a .ToString()
        /// </summary>
        public UserSelection Select(InformationPersistenceLevel aPersistenceLevel, string aKeyName, object aObject)
        {
            UserSelection lUserSelection;
            if (aKeyName != null)
            {
                // Any object can be stored here. Its ToString() is what describes it, and the
                // reference itself stays in memory.
                myObjectSelections.RemoveAll(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower());
                lUserSelection = new UserSelection(aKeyName, aObject);
            }
            else
            {
                return null;
            }

            lUserSelection.PersistenceLevel = aPersistenceLevel;
            myObjectSelections.Add(lUserSelection);

            return lUserSelection;
        }
        #endregion



        /// <summary>
        /// Unselects an object.
        /// </summary>
        public bool RemoveSelection(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            if (aKeyName != null)
            {
                // RemoveAll returns how many entries matched, so this returns true when at least
                // one was dropped. Duplicates brought in from a file are all removed at once.
                if (myObjectSelections.RemoveAll(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower()) > 0)
                {
                    return true;
                }
            } 
            
            return false;
        }


        /// <summary>
        /// Gets a user selection.
        /// </summary>
        public UserSelection GetSelection(InformationPersistenceLevel aPersistenceLevel, BasicBusinessEntity aBasicBusinessEntity)
        {
            return GetSelection(aPersistenceLevel, aBasicBusinessEntity.ToString());
        }

        /// <summary>
        /// Gets a user selection.
        /// </summary>
        public UserSelection GetSelection(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            // Returns the first match in list order, or null when no entry matches or the key is
            // null.
            if (aKeyName != null)
                return myObjectSelections.Where(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower()).FirstOrDefault();
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Indicates whether a selection is around.
        /// </summary>
        public bool HasSelection(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            if (aKeyName != null)
            {
                // Uses the same level and key rule as GetSelection, but only reports whether a
                // match exists.
                return myObjectSelections.Exists(UserSelection => UserSelection.PersistenceLevel == aPersistenceLevel && UserSelection.KeyName != null && UserSelection.KeyName.ToLower() == aKeyName.ToLower());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the selection date.
        /// </summary>
        public string GetSelectionDate(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            UserSelection lSelection = GetSelection(aPersistenceLevel, aKeyName);
            if (lSelection != null)
                return lSelection.Date;
            // An empty string, not null, signals that no matching selection exists.
            return "";
        }
        #endregion

        #region GetSelectionId

        /// <summary>
        /// Gets a selection id object detail.
        /// </summary>
        public ObjectDetail GetSelectionIdDetail(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            UserSelection lSelection = GetSelection(aPersistenceLevel, aKeyName);
            if (lSelection != null)
                return lSelection.IdDetail;
            // A missing selection yields a new empty ObjectDetail instead of null, so callers can
            // read it without a null check.
            return new ObjectDetail();
        }

        /// <summary>
        /// Gets a selection value of an id.
        /// </summary>
        public string GetSelectionIdValue(InformationPersistenceLevel aPersistenceLevel, string aKeyName, string aIdName)
        {
            UserSelection lSelection = GetSelection(aPersistenceLevel, aKeyName);
            if (lSelection != null)
                return lSelection.GetIdValue(aIdName);
            // An empty string is returned both when the selection is missing and when the key name
            // is null.
            return "";
        }
        #endregion

        #region GetSelectionObject
        /// <summary>
        /// Gets a selected (anonymous) object by reference.
        /// </summary>
        public object GetSelectionObject(InformationPersistenceLevel aPersistenceLevel, string aKeyName)
        {
            UserSelection lSelection = GetSelection(aPersistenceLevel, aKeyName);
            if (lSelection != null)
                return lSelection.SelectedObject;
            // A missing selection returns the empty string rather than null, so the caller still
            // gets a non-null object back.
            return "";
        }

        /// <summary>
        /// Gets a selected (anonymous) object by reference.
        /// </summary>
        public object GetSelectionObject(InformationPersistenceLevel aPersistenceLevel, BasicBusinessEntity aBasicBusinessEntity)
        {
            return GetSelectionObject(aPersistenceLevel, aBasicBusinessEntity.ToString());
        }

        #endregion GetSelectionObject

        #region SAVE

        #region Save

        /// <summary>
        /// Saves in an xml file.
        /// </summary>
        public TaskLog Save(string aFilePath)
        {
            // Failures are collected in this Manual-mode log and returned, not thrown.
            TaskLog lSavingTaskLog = new TaskLog(TaskLog.LogMode.Manual);

            // A null or empty path writes nothing and returns the empty log.
            if (string.IsNullOrEmpty(aFilePath)) return lSavingTaskLog;

            StreamWriter lSerializingStreamWriter = null;

            try
            {
                // Creates the target folder first, because StreamWriter cannot create missing
                // directories.
                if (!Directory.Exists(Path.GetDirectoryName(aFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
                }

                // Serializing this.GetType() means a subclass is written as its own type. Of this
                // class, only the Persistent entries returned by the SelectedObjects getter reach
                // the file.
                XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                // The false argument overwrites any existing file instead of appending to it, and
                // the text is written as UTF-8.
                lSerializingStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
                lXmlSerializer.Serialize(lSerializingStreamWriter, this);
            }
            catch (Exception lException)
            {
                // Any I/O or serialization exception is recorded at VeryHigh criticality, and the
                // partial file may remain on disk.
                lSavingTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.VeryHigh, "dgd_base_wdl");
            }
            finally
            {
                // Closing in finally flushes the stream and releases the file handle, even when
                // serialization failed.
                if (lSerializingStreamWriter != null)
                {
                    lSerializingStreamWriter.Close();
                }
            }

            return lSavingTaskLog;
        }

        #endregion save

        #region Load

        /// <summary>
        /// Loads UserSelectionsStatement from file.
        /// </summary>
        public static UserSelectionStatement Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            // Stays null unless deserialization completes.
            UserSelectionStatement LoadedStatement = null;

            /// sanitizing
            if (string.IsNullOrEmpty(aFilePath))
                return null;
            
            
            /// works only if the file exists
            if (!File.Exists(aFilePath))
            {
                // A missing file is reported as an error in the caller's log and yields null. A
                // null or empty path, by contrast, returns null without logging anything.
                aLoadTaskLog.AddTaskError("User preference file not found.", TaskResult.TaskResultCriticality.VeryHigh, "", "Could not find the user preference file.");
                return null;
            }
            
            StreamReader lDeserializingFile = null;

            try
            {
                // Schema validation runs only when the caller asks for it. Otherwise the file goes
                // straight to deserialization.
                if (aIsCheckXml)
                {
                    XDocument lXmlStatement;
                    // DTD processing is prohibited and no resolver is set, so the reader fetches
                    // no external entities while parsing.
                    using (XmlReader lXmlReader = XmlReader.Create(aFilePath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        lXmlStatement = XDocument.Load(lXmlReader);
                    }

                    XmlSchemaSet lXmlSchemaSet = null;
                    
                    // The schema is read from an embedded resource in the assembly named
                    // "raldelio".
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, System.Reflection.Assembly.Load("raldelio"), new List<string>() { "dgd_base_wdl.data.xsd.UserSelectionStatement.xsd" }); 

                    // Each validation issue adds its own error, so all problems in the file are
                    // reported, not just the first one.
                    lXmlStatement.Validate(lXmlSchemaSet, (object sender, ValidationEventArgs e) =>
                    {
                        aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", e.Message);
                    
                    });
                }
                // This checks the whole log passed in, so errors or warnings the caller had
                // already recorded also stop deserialization.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {

                    XmlSerializer lXmlSerializer = new XmlSerializer(typeof(UserSelectionStatement));
                    lDeserializingFile = new StreamReader(aFilePath, Encoding.UTF8);

                    // The serializer builds the object through the parameterless constructor and
                    // then the SelectedObjects setter, so the loaded entries replace the initial
                    // empty list.
                    LoadedStatement = (UserSelectionStatement)(lXmlSerializer.Deserialize(XmlReader.Create(lDeserializingFile)));
                }
            }
            catch (Exception lExc)
            {
                // information
                aLoadTaskLog.AddTaskException(lExc, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            finally
            {
                if (lDeserializingFile != null)
                {
                    lDeserializingFile.Close();
                }
            }

            // Null means the load failed or was skipped, and the caller's task log holds the
            // reason.
            return LoadedStatement;
        }

        #endregion load

        #endregion

    }
}
