/*
 * Defines an XML-serializable record describing an extension (project id, file, version, kind,
 * licensing flags, limitations and purchase details), along with script-variable resolvers for the
 * current project. `Load` can first validate the file against a schema embedded in the assembly,
 * then deserializes it; `Save` writes the object back out under an ".mlx" extension. Both report
 * problems through a `TaskLog` instead of throwing. The script methods form a chain in which each
 * reads the value resolved by its parent script word: current project, then its document schemas,
 * then a lookup or count over them.
 */
namespace sydeVan.projects.extensions
{
    using System.Xml.Serialization;
    using raldelio.data.objects;
    using selneRia.classes.limitations;
    using raldelio.system.tracking;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using raldelio.data.serialization;
    using System.Xml.Linq;
    using System.Xml.Schema;
    /// <summary>
    /// These type and root names and the namespace decide the element names written and read, so
    /// changing them makes existing files unreadable by `Load`.
    /// </summary>
    [XmlType("ExtensionReference", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRootAttribute("extensionReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class ExtensionReference : BaseObject
    {
        #region Properties

        /// <summary>
        /// `ProjectId`, `Version` and `Author` start as empty strings so getters never return null
        /// for a new instance; the other string fields start null, and `XmlSerializer` leaves null
        /// strings out of the output.
        /// </summary>
        private string _projectId = "";

        [XmlElement("projectId")]
        public string ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }

        private string _fileName;

        [XmlElement("fileName")]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        private string _version = "";

        [XmlElement("version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _author = "";

        [XmlElement("author")]
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        /// <summary>
        /// The initializer is needed because `None` is 4; without it the field would default to 0,
        /// which is `BusinessModule`.
        /// </summary>
        private ExtensionElementKind _kind = ExtensionElementKind.None;

        [XmlElement("kind")]
        public ExtensionElementKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        private ExtensionElementToDoAction _toDoAction;

        /// <summary>
        /// Runtime-only state that is never written to or read from XML, so after `Load` it is
        /// always the enum default `None`.
        /// </summary>
        [XmlIgnore]
        public ExtensionElementToDoAction ToDoAction
        {
            get { return _toDoAction; }
            set { _toDoAction = value; }
        }

        private DateTime _expirationDate;

        /// <summary>
        /// Written even when `IsExpirable` is false, in which case it holds `DateTime.MinValue`
        /// unless set.
        /// </summary>
        [XmlElement("expirationDate")]
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }

        private bool _isExpirable;

        [XmlElement("isExpirable")]
        public bool IsExpirable
        {
            get { return _isExpirable; }
            set { _isExpirable = value; }
        }

        private string _key;

        [XmlElement("key")]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private bool _isRegistrable;

        [XmlElement("isRegistrable")]
        public bool IsRegistrable
        {
            get { return _isRegistrable; }
            set { _isRegistrable = value; }
        }

        private bool _isActivated;

        [XmlElement("isActivated")]
        public bool IsActivated
        {
            get { return _isActivated; }
            set { _isActivated = value; }
        }

        private List<ProductLimitation> _limitations;

        [XmlArray("limitations")]
        [XmlArrayItem("limitation")]
        public List<ProductLimitation> Limitations
        {
            get { return _limitations; }
            set { _limitations = value; }
        }

        [XmlIgnore]
        public bool IsLimited {
            // True when there is at least one limitation or the extension can expire; a null or
            // empty list with `IsExpirable` false gives false.
            get { return (this.Limitations != null && this.Limitations.Count > 0) || this.IsExpirable; }
        }

        private string _price;

        [XmlElement("price")]
        public string Price
        {
            get { return _price; }
            set { _price = value; }
        }

        private string _purchaseUrl;

        [XmlElement("purchaseUrl")]
        public string PurchaseUrl
        {
            get { return _purchaseUrl; }
            set { _purchaseUrl = value; }
        }

        private string _informationUrl;

        [XmlElement("informationUrl")]
        public string InformationUrl
        {
            get { return _informationUrl; }
            set { _informationUrl = value; }
        }

        #endregion

        #region Enums

        /// <summary>
        /// `XmlSerializer` stores enum members by name, so renaming a member breaks saved files
        /// even though the numeric values stay the same.
        /// </summary>
        public enum ExtensionElementKind
        {
            BusinessModule = 0,
            PrimaryBusinessLibary = 1,
            BusinessLibary = 2,
            ControlBusinessLibary = 3,
            None = 4,
            Resource = 5,
            Sample = 6,
        }

        public enum ExtensionElementToDoAction
        {
            None = 0,
            Load = 1,
            Use = 2,
        }

        #endregion

        #region Functions

        /// <summary>
        /// Never returns null: on any failure the caller gets a fresh empty instance, and the
        /// reasons are added to `aLoadTaskLog`, which must not be null.
        /// </summary>
        public static ExtensionReference Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            var lResult = new ExtensionReference();
            StreamReader lStreamReader = null;
            try
            {
                if (aIsCheckXml)
                {
                    // Parsing the whole file here means malformed XML throws and is caught below
                    // as a logged exception.
                    var lXDocument = XDocument.Load(aFilePath);
                    XmlSchemaSet lXmlSchemaSet = null;
                    // Builds the schema set from the named embedded resource of the executing
                    // assembly.
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, System.Reflection.Assembly.GetExecutingAssembly(),
                        new List<string>() { "sydeVan.data.xsd.ExtensionReference.xsd" });
                    // Because a handler is supplied, validation does not stop at the first
                    // problem; each schema violation adds one medium-criticality error.
                    lXDocument.Validate(lXmlSchemaSet, delegate (object o, ValidationEventArgs me)
                    {
                        aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.",
                            TaskResult.TaskResultCriticality.Medium, "", me.Message);
                    });
                }

                // Deserialization is skipped when the log holds any error or exception, including
                // ones already present before this call, so a caller reusing a log with earlier
                // errors always gets the empty instance.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptions())
                {
                    var lSerializer = new XmlSerializer(typeof(ExtensionReference));
                    lStreamReader = new StreamReader(aFilePath, Encoding.UTF8);
                    // The file is opened a second time as UTF-8; the `XmlReader` is not disposed
                    // on its own, and closing the stream reader in `finally` releases the file.
                    lResult = (ExtensionReference)lSerializer.Deserialize(XmlReader.Create(lStreamReader));
                }
            }
            catch (Exception ex)
            {
                aLoadTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.Medium, "");
            }
            finally
            {
                if (lStreamReader != null) lStreamReader.Close();
            }
            return lResult;
        }

        /// <summary>
        /// Returns a new log per call; an empty or null path returns an empty log without writing
        /// anything, which looks the same as success.
        /// </summary>
        public TaskLog Save(string aFilePath)
        {
            var lTaskLog = new TaskLog();
            if (String.IsNullOrEmpty(aFilePath)) return lTaskLog;
            // ReSharper disable once StringLiteralTypo
            while (Path.GetExtension(aFilePath.ToLower()) != ".mlx") aFilePath = aFilePath + ".mlx";

            StreamWriter lStreamWriter = null;
            try
            {
                // Creates missing parent folders so the writer below does not fail on a new
                // location.
                if (!Directory.Exists(Path.GetDirectoryName(aFilePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
                // Uses the runtime type, so a derived instance is written with its own type's
                // serializer.
                var lSerializer = new XmlSerializer(GetType());
                // `false` overwrites any existing file instead of appending to it.
                lStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
                lSerializer.Serialize(lStreamWriter, this);
            }
            catch (Exception ex)
            {
                lTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.Medium, "sydeVan");
            }
            finally
            {
                if (lStreamWriter != null) lStreamWriter.Close();
            }
            return lTaskLog;
        }

        #endregion
    }
}

namespace sydeVan.script
{
    using raldelio.business.entities;
    using raldelio.data.context;
    using raldelio.data.objects;
    using raldelio.data.schema;
    using sydeVan.projects.bpm_ecm;
    using sydeVan.projects.bpm;
    using raldelio.system.script;
    using System;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;

	/// <summary>
	/// Every resolver takes the same data context, interpretation variables and script word; the
	/// `DocumentSchemas` members read the `VariableValue` of the parent script word, so they only
	/// produce results when that parent resolved to the expected type.
	/// </summary>
	public class ScriptDefinition_alvarel_bpm : ScriptDefinition
	{
		#region Variables

        public static BpmProject Var_CurrentProject(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
        {
            // An explicit cast: a null element passes through as null, but an element of another
            // type throws `InvalidCastException`.
            return (BpmProject)aDataContext.GetDynamicElement("CurrentProject", BasicBusinessEntity.BpmProject);
        }

        /// <summary>
        /// Returns the variable's text upper-cased, e.g. a boolean true becomes "TRUE"; a null
        /// table, a missing key or a null value all give the script literal "%FALSE()".
        /// </summary>
        public static string Var_CurrentProject_IsStartedUp(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
        {
            if (someInterpretationVariables != null)
            {
                if (someInterpretationVariables.ContainsKey("PROJECTSTARTUP"))
                {
                    if (someInterpretationVariables["PROJECTSTARTUP"] != null)
                    {
                        return someInterpretationVariables["PROJECTSTARTUP"].ToString().ToUpper();
                    }
                    return "%FALSE()";
                }
            }
            return "%FALSE()";
        }

        public static List<DocumentSchema> Var_CurrentProject_DocumentSchemas(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
        {
            // Both loops break after one pass, so they act as checks that the script word and its
            // parent are not null; the loop variables are not used after that.
            DynamicScriptWord lDynamicScriptWord = aScriptWord;
            while (lDynamicScriptWord != null)
            {
                DynamicScriptWord lDynamicParentScriptWord = aScriptWord.ParentScriptWord;
                while (lDynamicParentScriptWord != null)
                {
                    BpmProject_Ecm lBpmProject_Ecm = aScriptWord.ParentScriptWord.VariableValue as BpmProject_Ecm;
                    if (lBpmProject_Ecm != null)
                    {
                        // Keeps only the `DataSchemas` entries that are `DocumentSchema`; a parent
                        // value that is not `BpmProject_Ecm` falls through to an empty list.
                        return lBpmProject_Ecm.DataSchemas.Where(lDataSchema => lDataSchema is DocumentSchema).Cast<DocumentSchema>().ToList();
                    }
                    break;
                }
                break;
            }
            return new List<DocumentSchema>();
        }

        public static DocumentSchema Var_CurrentProject_DocumentSchemas_Get(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord,
            string aId)
        {
            DynamicScriptWord lDynamicScriptWord = aScriptWord;
            while (lDynamicScriptWord != null)
            {
                DynamicScriptWord lDynamicParentScriptWord = aScriptWord.ParentScriptWord;
                // A null `aId` skips the lookup and yields null.
                while (lDynamicParentScriptWord != null && aId != null)
                {
                    List<DocumentSchema> lDocumentSchemas = aScriptWord.ParentScriptWord.VariableValue as List<DocumentSchema>;
                    if (lDocumentSchemas != null)
                    {
                        // Case-insensitive match through `ToLower` on both sides, e.g. "Invoice"
                        // finds "INVOICE"; entries with a null `Id` are skipped, and no match
                        // returns null.
                        return lDocumentSchemas.Where(lDocumentSchema => lDocumentSchema.Id != null && lDocumentSchema.Id.ToLower() == aId.ToLower())
                            .FirstOrDefault();
                    }
                    break;
                }
                break;
            }
            return null;
        }

        public static int Var_CurrentProject_DocumentSchemas_Count(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
        {
            DynamicScriptWord lDynamicScriptWord = aScriptWord;
            while (lDynamicScriptWord != null)
            {
                DynamicScriptWord lDynamicParentScriptWord = aScriptWord.ParentScriptWord;
                while (lDynamicParentScriptWord != null)
                {
                    // Expects the list produced by `Var_CurrentProject_DocumentSchemas` as the
                    // parent value.
                    List<DocumentSchema> lDocumentSchemas = aScriptWord.ParentScriptWord.VariableValue as List<DocumentSchema>;
                    if (lDocumentSchemas != null)
                    {
                        return lDocumentSchemas.Count;
                    }
                    break;
                }
                break;
            }
            // -1 means the parent value was not a schema list, which keeps it apart from a real
            // count of 0.
            return -1;
        }

        #endregion
	}
}
