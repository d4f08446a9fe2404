/*
 * Holds one visitor's answers to a data form and moves them to and from XML. The visitor-and-form
 * constructor copies the form name, the sequence name, the user id and each attribute's current
 * value into DataFormAttributeAnswer records. The XML-attributed properties define the serialized
 * shape. Load can first validate the file against two schemas embedded in the "raldelio" assembly,
 * logging problems into the caller's TaskLog, and deserializes only while that log is still free
 * of errors, exceptions and warnings. Save writes the object back as UTF-8 XML, creating the
 * target directory when needed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Reflection;
using System.ComponentModel;
using raldelio.system.tracking;
using raldelio.data.serialization;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
    [Serializable, XmlType("DataFormAnswer", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "dataFormAnswer", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class DataFormAnswer
    {
        #region Private data.
        private DateTime myCreationDate;
        private String mySequenceName;
        private String myFormName;
        /// <summary>
        /// Stays "0" when no visitor or no form is given to the constructor.
        /// </summary>
        private String myUserId = "0";
        /// <summary>
        /// Starts as an empty list, so AttributeAnswers is non-null even after the parameterless
        /// constructor.
        /// </summary>
        private List<DataFormAttributeAnswer> myAttributeAnswers = new List<DataFormAttributeAnswer>();
        #endregion
        #region Constructors.
        /// <summary>
        /// Create data form answer.
        /// </summary>
        public DataFormAnswer()
        {
        }
        /// <summary>
        /// Create data form answer with data from visitor and data form.
        /// </summary>
        /// <param name="aVisitor"></param>
        /// <param name="aDataForm"></param>
        public DataFormAnswer(pbl_bizLibSession_blb.classes.Visitor aVisitor, DataForm aDataForm)
        {
            // The creation date is set even for a null form; in that case the names stay null and
            // the list stays empty.
            myCreationDate = DateTime.Now;
            if (aDataForm != null)
            {
                myFormName = aDataForm.Name;
                mySequenceName = aDataForm.SequenceName;
                // The visitor is only read when the form is non-null.
                if (aVisitor != null)
                {
                    myUserId = aVisitor.UserId;
                }
                // Adds one answer per form attribute, in the form's order, holding whatever
                // GetValue returns at construction time; later changes to the form are not
                // reflected here.
                foreach (DataFormAttribute lDataAttribute in aDataForm.Attributes)
                {
                    DataFormAttributeAnswer lRec = new DataFormAttributeAnswer();
                    lRec.AttributeName = lDataAttribute.Name;
                    lRec.Value = lDataAttribute.GetValue();
                    myAttributeAnswers.Add(lRec);
                }
            }
        }
        #endregion
        #region Data stored for an answer.
        /// <summary>
        /// Answering user id.
        /// </summary>
        [XmlAttribute("userId")]
        public String UserId
        {
            get { return myUserId; }
            set { myUserId = value; }
        }
        /// <summary>
        /// Creation date of the answer.
        /// </summary>
        [XmlAttribute("creationDate")]
        public DateTime CreationDate
        {
            get { return myCreationDate; }
            set { myCreationDate = value; }
        }
        /// <summary>
        /// Name of sequence.
        /// </summary>
        [XmlElement("sequenceName")]
        public String SequenceName
        {
            get { return mySequenceName; }
            set { mySequenceName = value; }
        }
        /// <summary>
        /// Name of form.
        /// </summary>
        [XmlElement("formName")]
        public String FormName
        {
            get { return myFormName; }
            set { myFormName = value; }
        }
        /// <summary>
        /// Attribute values.
        /// </summary>
        [XmlArray("attributeAnswers")]
        [XmlArrayItem("attributeAnswer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DataFormAttributeAnswer> AttributeAnswers
        {
            get { return myAttributeAnswers; }
            set { myAttributeAnswers = value; }
        }
        #endregion
        #region Load and save.
        /// <summary>
        /// Loads the data form answer from the xml file.
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <param name="aIsCheckXml"></param>
        /// <param name="aLoadTaskLog"></param>
        /// <returns></returns>
        public static DataFormAnswer Load(String aFilePath, Boolean aIsCheckXml, TaskLog aLoadTaskLog)
        {
            // Stays null if validation fails, the log already held entries, or any exception
            // occurs.
            DataFormAnswer lLoadedAnswer = null;
            try
            {
                if (aIsCheckXml)
                {
                    XmlReaderSettings lXmlSettings = new XmlReaderSettings();
                    // With DTDs ignored and no resolver, the validation parse does not fetch
                    // external resources.
                    lXmlSettings.DtdProcessing = DtdProcessing.Ignore;
                    lXmlSettings.XmlResolver = null;
                    XDocument lXmlDoc;
                    using (XmlReader lXmlReader = XmlReader.Create(aFilePath, lXmlSettings))
                    {
                        lXmlDoc = XDocument.Load(lXmlReader);
                    }
                    XmlSchemaSet lSchemaSet = null;
                    Assembly lAssemblyReference = Assembly.Load("raldelio");
                    List<String> lSchemaFilePathrefrences = new List<String>();
                    lSchemaFilePathrefrences.Add("raldelio.data.xsd.DataFormAnswer.xsd");
                    lSchemaFilePathrefrences.Add("raldelio.data.xsd.DataFormAttributeAnswer.xsd");
                    lSchemaSet = XsdLoader.LoadXmlSchemaSet(lSchemaSet, lAssemblyReference, lSchemaFilePathrefrences);
                    // Validation problems do not throw; each one is added to the log as a VeryHigh
                    // error, which the check below then sees.
                    lXmlDoc.Validate(lSchemaSet, delegate(object sender, ValidationEventArgs e)
                    {
                        aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", e.Message);
                    });
                }
                // This checks the whole log, so entries from earlier work in the same TaskLog also
                // block loading, even when aIsCheckXml is false.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer lReader = new XmlSerializer(typeof(DataFormAnswer));
                    // When validating, the file is opened a second time here for deserialization.
                    using (StreamReader lFile = new StreamReader(aFilePath))
                    {
                        lLoadedAnswer = (DataFormAnswer)lReader.Deserialize(XmlReader.Create(lFile));
                    }
                }
            }
            catch (Exception lEx)
            {
                // Exceptions such as a missing file, a missing assembly or malformed XML are
                // logged rather than rethrown, so callers must test the result for null.
                aLoadTaskLog.AddTaskException(lEx, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            return lLoadedAnswer;
        }
        /// <summary>
        /// Saves the data form answer to a file. If the aFilePath is empty then nothing is saved and false is returned.
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        public Boolean Save(String aFilePath)
        {
            Boolean lRetVal = false;
            StreamWriter lFile = null;
            try
            {
                // Only the empty string is skipped here; a null path reaches the inner try, where
                // the resulting failure is caught and false is returned.
                if (aFilePath != "")
                {
                    try
                    {
                        String lDirectoryName = Path.GetDirectoryName(aFilePath);
                        // A bare file name has an empty directory part and is written relative to
                        // the current directory without creating anything.
                        if (!String.IsNullOrEmpty(lDirectoryName) && !Directory.Exists(lDirectoryName))
                            Directory.CreateDirectory(lDirectoryName);
                        XmlSerializer lWriter = new XmlSerializer(this.GetType());
                        // Passing false overwrites any existing file instead of appending.
                        lFile = new StreamWriter(aFilePath, false, Encoding.UTF8);
                        lWriter.Serialize(lFile, this);
                        lRetVal = true;
                    }
                    catch
                    {
                        // Any failure, from directory creation to serialization, is swallowed and
                        // reported only through the false result.
                        lRetVal = false;
                    }
                }
            }
            finally
            {
                // Closes the writer whether serialization succeeded or threw.
                if (lFile != null)
                {
                    lFile.Close();
                }
            }
            return lRetVal;
        }

        #endregion
    }
}
