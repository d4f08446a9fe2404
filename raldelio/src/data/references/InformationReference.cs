/*
 * Describes where a piece of information comes from and checks that the reference is complete for
 * its kind. SourceKind selects which member Check relies on: a file path, a data string, an object
 * id or a script, while a database reference carries a DbDataQuerySimple. Members are stored as
 * XML elements except the runtime Object. Clone copies every member into a new instance, and Check
 * collects problems for the current kind into a TaskLog.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using raldelio.system.script;
using raldelio.system.tracking;

using raldelio.data.database.query;

namespace raldelio.data.references
{
    [Serializable()]
    [XmlRoot(ElementName = "information.reference", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
    [XmlType(Namespace = "http://www.w3.org/2001/galdevio.xsd", TypeName = "InformationReference")]
    public class InformationReference : MarshalByRefObject
    {
        #region Properties

        private InformationReferenceSourceKind mySourceKind;
        /// <summary>
        /// String members start empty rather than null; Check uses IsNullOrEmpty, so either state
        /// counts as missing.
        /// </summary>
        private string myFilePath = "";
        private string myDataString = "";
        private string myDataFieldName = "";
        /// <summary>
        /// Starts at -1; as a value type it is always written to XML, unlike a null query, which is
        /// left out.
        /// </summary>
        private int myDataFieldIndex = -1;
        private string myObjectId = "";
        private string myXPath = "";
        private string myDataBusinessEntity = "";
        private DbDataQuerySimple myDataQuery = null;
        private string myScript = "";
        private string myDataType = "";

        // This one is build on the run, not stored in XML file, thus xml ignore
        private object myObject;

        /// <summary>
        /// Excluded from XML, so a deserialized reference has a null Object until code assigns one.
        /// </summary>
        [XmlIgnoreAttribute()]
        public Object Object
        {
            get { return myObject; }
            set { myObject = value; }
        }

        [XmlElement("dataType")]
        public string DataType
        {
            get { return myDataType; }
            set { myDataType = value; }
        }

        [XmlElement("dataFieldIndex")]
        public int DataFieldIndex
        {
            get { return myDataFieldIndex; }
            set { myDataFieldIndex = value; }
        }

        [XmlElement("dataBusinessEntity")]
        public string DataBusinessEntity
        {
            get { return myDataBusinessEntity; }
            set { myDataBusinessEntity = value; }
        }

        [XmlElement("xPath")]
        public string XPath
        {
            get { return myXPath; }
            set { myXPath = value; }
        }

        [XmlElement("sourceKind")]
        public InformationReferenceSourceKind SourceKind
        {
            get { return mySourceKind; }
            set { mySourceKind = value; }
        }

        [XmlElement("filePath")]
        public string FilePath
        {
            get { return myFilePath; }
            set { myFilePath = value; }
        }

        [XmlElement("dataString")]
        public string DataString
        {
            get { return myDataString; }
            set { myDataString = value; }
        }

        [XmlElement("dataFieldName")]
        public string DataFieldName
        {
            get { return myDataFieldName; }
            set { myDataFieldName = value; }
        }

        [XmlElement("objectId")]
        public string ObjectId
        {
            get { return myObjectId; }
            set { myObjectId = value; }
        }

        [XmlElement("dataQuery")]
        public DbDataQuerySimple DataQuery
        {
            get { return myDataQuery; }
            set { myDataQuery = value; }
        }

        [XmlElement("script")]
        public string Script
        {
            get { return myScript; }
            set { myScript = value; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild instances; SourceKind then
        /// keeps the enum's default value.
        /// </summary>
        public InformationReference()
            : base() { }

        public InformationReference(InformationReferenceSourceKind aDataSourceKind)
        {
            mySourceKind = aDataSourceKind;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returning null gives the remoted object no lease, so the lifetime service never expires
        /// it while clients hold a proxy.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Only SourceKind and ObjectId are reset; every other member, including DataQuery and
        /// Object, keeps its value. ObjectId becomes null rather than empty, which Check treats the
        /// same way.
        /// </summary>
        public void Reset()
        {
            this.SourceKind = default(InformationReferenceSourceKind);
            this.ObjectId = null;
        }

        /// <summary>
        /// Members are copied one by one; DataQuery and Object are assigned by reference, so the
        /// clone shares the same query and runtime object, and changes made through one show
        /// through the other. Being virtual, a derived type can override it to copy its own
        /// members.
        /// </summary>
        public virtual InformationReference Clone()
        {
            InformationReference tReference = new InformationReference();

            tReference.DataBusinessEntity = this.DataBusinessEntity;
            tReference.DataType           = this.DataType;
            tReference.DataFieldIndex     = this.DataFieldIndex;
            tReference.DataFieldName      = this.DataFieldName;
            tReference.DataQuery          = this.DataQuery;
            tReference.SourceKind         = this.SourceKind;
            tReference.DataString         = this.DataString;
            tReference.FilePath           = this.FilePath;
            tReference.Object             = this.Object;
            tReference.ObjectId           = this.ObjectId;
            tReference.Script             = this.Script;
            tReference.XPath              = this.XPath;
            
            return tReference;
        }

        /// <summary>
        /// Builds a new TaskLog, adds at most one error for the member the current SourceKind
        /// depends on, and returns it. When aResultId is given, each error code is a symbolic name
        /// with the id appended, so id "R1" gives "ERROR_REFERENCEMISSINGFILEPATH:R1"; otherwise a
        /// fixed numeric string is used.
        /// </summary>
        public TaskLog Check(string aResultId = null)
        {
            TaskLog tTaskLog = new TaskLog();

            switch (mySourceKind)
            {
                // Database references get no checks at all; DataQuery is not examined, even when
                // null.
                case (InformationReferenceSourceKind.Database):
                    break;

                case (InformationReferenceSourceKind.XmlFile):
                    try
                    {
                        // A null or empty path is reported first, and only a non-empty path is
                        // tested against the file system, so at most one of these two errors is
                        // logged.
                        if (String.IsNullOrEmpty(myFilePath) == true)
                        {
                            tTaskLog.AddTaskError("File path missing in reference."
                                , TaskResult.TaskResultCriticality.High
                                , ""
                                , "The file path is missing in reference."
                                , (aResultId != null) ? "ERROR_REFERENCEMISSINGFILEPATH:" + aResultId : "701");
                        }
                        else if (File.Exists(myFilePath) == false)
                        {
                            tTaskLog.AddTaskError("File not existing in reference."
                                , TaskResult.TaskResultCriticality.High
                                , ""
                                , "Could not find the file path specified in the reference."
                                , (aResultId != null) ? "ERROR_REFERENCEFILENOTEXISTING:" + aResultId : "702");
                        }
                    }
                    catch
                    {
                        // Any exception raised inside the block becomes this error instead of
                        // leaving Check.
                        tTaskLog.AddTaskError("Bad file path missing in reference."
                            , TaskResult.TaskResultCriticality.High
                            , ""
                            , "The file path specified in reference is not correct."
                            , (aResultId != null) ? "ERROR_REFERENCEMISSINGFILEPATH:" + aResultId : "702");
                    }
                    break;

                case (InformationReferenceSourceKind.TextString):
                    if (String.IsNullOrEmpty(myDataString) == true)
                    {
                        tTaskLog.AddTaskError("Empty text in reference."
                            , TaskResult.TaskResultCriticality.High
                            , ""
                            , "The text is empty in reference."
                            , (aResultId != null) ? "WARNING_REFERENCETEXTMISSING:" + aResultId : "703");
                    }
                    break;

                // TextString and XmlString both test myDataString, so the two kinds share one
                // member and differ only in message and code.
                case (InformationReferenceSourceKind.XmlString):
                    if (String.IsNullOrEmpty(myDataString) == true)
                    {
                        tTaskLog.AddTaskError("Data string missing in reference."
                            , TaskResult.TaskResultCriticality.High
                            , ""
                            , "The data string is empty in reference."
                            , (aResultId != null) ? "WARNING_REFERENCEDATASTRINGMISSING:" + aResultId : "704");
                    }
                    break;

                // After Reset ObjectId is null, so a reset reference that is then set to SourceId
                // fails here until an id is assigned.
                case (InformationReferenceSourceKind.SourceId):
                    if (String.IsNullOrEmpty(myObjectId) == true)
                    {
                        tTaskLog.AddTaskError("Object ID missing in reference."
                            , TaskResult.TaskResultCriticality.High
                            , ""
                            , "The object ID is empty in reference."
                            , (aResultId != null) ? "WARNING_OBJECTIDMISSING:" + aResultId : "704");
                    }
                    break;

                // Only the emptiness of Script is checked; its content is not parsed or run here.
                case (InformationReferenceSourceKind.DkMScript):
                    if (String.IsNullOrEmpty(myScript) == true)
                    {
                        tTaskLog.AddTaskError("Script missing in reference."
                            , TaskResult.TaskResultCriticality.High
                            , ""
                            , "The script is empty in reference."
                            , (aResultId != null) ? "WARNING_REFERENCEDATASTRINGMISSING:" + aResultId : "704");
                    }
                    break;
            }

            // Each call creates its own log, so results of separate calls never mix and a kind
            // without a case returns one with no errors.
            return tTaskLog;
        }

        #endregion Methods
    }
}
