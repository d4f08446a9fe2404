/*
 * Holds an editable workflow design made of lists of activities, states, variables and sequence
 * links, each list owned by one instance and exposed through XML-serialized properties. The Add
 * methods append an element and point its DesignWorkflow back at this instance. Lookups find
 * elements by name, by kind or by link ends, and read names through each element's attached
 * WorkflowObject. Load and LoadFromXmlString can check XML against embedded schemas, record
 * problems in a TaskLog and deserialize only when no problem was recorded. SaveXml and ToXml write
 * the same XmlSerializer form back out, and a failed load returns the fresh default design created
 * up front.
 */
using raldelio.data.serialization;
using raldelio.system.tracking;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using raldelio.data.global;
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    /// <summary>
    /// The root element is designWorkflow in the given namespace, and the schema check in Load and
    /// LoadFromXmlString validates documents against that name.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "designWorkflow", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("DesignWorkflow", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class DesignWorkflow : DesignWorkflowElement
    {
        #region members

        // Stored as xml
        private string myName;
        /// <summary>
        /// Title and description are written as child elements; XmlSerializer leaves out an element
        /// whose reference is null, so an unset title simply does not appear in the XML.
        /// </summary>
        private GlobalObjectAttribute myTitle;
        private GlobalObjectAttribute myDescription;

        #endregion

        #region constructor

        /// <summary>
        /// XmlSerializer calls this parameterless constructor when deserializing, so a loaded
        /// design first gets a generated name and empty lists, and the serializer then overwrites
        /// the name with the stored attribute and fills the lists.
        /// </summary>
        public DesignWorkflow() : base(DesignWorkflowElementKind.DesignWorkflow, null, null)
        {
            // The loop body runs exactly once because it ends in break.
            for (; ; )
            {
                // The default name is the prefix followed by the current tick count, so two
                // designs created in the same tick share a name.
                this.Name = "Workflow_" + DateTime.Now.Ticks.ToString();
                // The field initializers have already created these lists, and the constructor
                // replaces them with new empty ones.
                this.myActivities = new List<DesignWorkflowActivity>();
                this.myStates = new List<DesignWorkflowState>();
                this.myVariables = new List<DesignWorkflowVariable>();
                // The design workflow itself starts with no attached workflow object, unlike its
                // activities, states and variables, whose names are read from theirs.
                this.WorkflowObject = null;
                break;
            }
        }

        #endregion

        #region properties

        [XmlAttribute("name")]
        public string Name
        {
            set
            {
                this.myName = value;
            }
            get
            {
                return this.myName;
            }
        }

        [XmlElement("title")]
        public GlobalObjectAttribute Title
        {
            set
            {
                this.myTitle = value;
            }
            get
            {
                return this.myTitle;
            }
        }

        [XmlElement("description")]
        public GlobalObjectAttribute Description
        {
            set
            {
                this.myDescription = value;
            }
            get
            {
                return this.myDescription;
            }
        }

        /// <summary>
        /// The property has only a getter; XmlSerializer fills a get-only List by calling Add on
        /// the list the getter returns, so the lazy creation here is what it writes into.
        /// </summary>
        [XmlArrayItem("sequenceLink")]
        [XmlArray("sequenceLinks")]
        public List<DesignWorkflowSequenceLink> SequenceLinks
        {
            get
            {
                if (this.mySequenceLinks == null)
                {
                    this.mySequenceLinks = new List<DesignWorkflowSequenceLink>();
                }
                return this.mySequenceLinks;
            }
        }
        private List<DesignWorkflowSequenceLink> mySequenceLinks = new List<DesignWorkflowSequenceLink>();

        /// <summary>
        /// Like the other collection getters, this one recreates an empty list if the field was set
        /// to null, so callers never receive null.
        /// </summary>
        [XmlArray("variables")]
        [XmlArrayItem("variable")]
        public List<DesignWorkflowVariable> DesignVariables
        {
            get
            {
                if (this.myVariables == null)
                {
                    this.myVariables = new List<DesignWorkflowVariable>();
                }
                return this.myVariables;
            }
        }
        private List<DesignWorkflowVariable> myVariables = new List<DesignWorkflowVariable>();

        [XmlArray("states")]
        [XmlArrayItem("state")]
        public List<DesignWorkflowState> DesignStates
        {
            get
            {
                if (this.myStates == null)
                {
                    this.myStates = new List<DesignWorkflowState>();
                }
                return this.myStates;
            }
        }
        private List<DesignWorkflowState> myStates = new List<DesignWorkflowState>();

        [XmlArray("Activities")]
        [XmlArrayItem("Activity")]
        public List<DesignWorkflowActivity> DesignActivities
        {
            get
            {
                if (this.myActivities == null)
                {
                    this.myActivities = new List<DesignWorkflowActivity>();
                }
                return this.myActivities;
            }
        }
        private List<DesignWorkflowActivity> myActivities = new List<DesignWorkflowActivity>();

        #endregion

        #region properties functions

        /// <summary>
        /// With kind DesignState and three states already present, the result is "DesignState_"
        /// followed by the current tick count and "_3". The trailing count comes from
        /// GetDesignElements, so it reflects the elements of that kind at the moment of the call.
        /// </summary>
        public string GenerateId(DesignWorkflowElementKind aDesignWorkflowElementKind)
        {
            return aDesignWorkflowElementKind.ToString() + "_" + DateTime.Now.Ticks.ToString() + "_" + GetDesignElements(aDesignWorkflowElementKind).Count.ToString();
        }

        /// <summary>
        /// Returns a new list on each call, so changing it does not change the design. A kind
        /// without a case here yields an empty list.
        /// </summary>
        public List<Object> GetDesignElements(DesignWorkflowElementKind aWorkflowElementKind)
        {
            List<Object> lResultObjects = new List<Object>();

            switch (aWorkflowElementKind)
            {
                // This case and the input and output cases read the activity field directly
                // instead of the DesignActivities getter.
                case DesignWorkflowElementKind.DesignActivity:
                    {
                        foreach (DesignWorkflowActivity lActivity in this.myActivities)
                        {
                            lResultObjects.Add(lActivity);
                        }
                        break;
                    }
                    
                // Inputs and outputs are collected only from activities whose WorkflowObject is
                // set; activities without one add nothing.
                case DesignWorkflowElementKind.DesignActivityInput:
                    {
                        foreach (DesignWorkflowActivity lActivity in this.myActivities)
                        {
                            if (lActivity.WorkflowObject != null)
                            {
                                foreach (ObjectAttribute lObjectDetail in ((WorkflowActivity)lActivity.WorkflowObject).Inputs)
                                {
                                    lResultObjects.Add(lObjectDetail);
                                }
                            }
                        }
                        break;
                    }
                    
                case DesignWorkflowElementKind.DesignActivityOutput:
                    {
                        foreach (DesignWorkflowActivity lActivity in this.myActivities)
                        {
                            if (lActivity.WorkflowObject != null)
                            {
                                foreach (ObjectAttribute lObjectDetail in ((WorkflowActivity)lActivity.WorkflowObject).Outputs)
                                {
                                    lResultObjects.Add(lObjectDetail);
                                }
                            }
                        }
                        break;
                    }
                    
                case DesignWorkflowElementKind.DesignState:
                    {
                        foreach (DesignWorkflowState lState in this.DesignStates)
                        {
                            lResultObjects.Add(lState);
                        }
                        break;
                    }
                    
                case DesignWorkflowElementKind.DesignVariable:
                    {
                        foreach (DesignWorkflowVariable lVariable in this.DesignVariables)
                        {
                            lResultObjects.Add(lVariable);
                        }
                        break;
                    }
                    
                // None collects everything in a fixed order: all activities first, then each
                // activity's inputs followed by its outputs, then all states, then all variables.
                case DesignWorkflowElementKind.None:
                    {
                        foreach (DesignWorkflowActivity lActivity in this.myActivities)
                        {
                            lResultObjects.Add(lActivity);
                        }
                        foreach (DesignWorkflowActivity lActivity in this.myActivities)
                        {
                            if (lActivity.WorkflowObject != null)
                            {
                                foreach (ObjectAttribute lObjectDetail in ((WorkflowActivity)lActivity.WorkflowObject).Inputs)
                                {
                                    lResultObjects.Add(lObjectDetail);
                                }
                                foreach (ObjectAttribute lObjectDetail in ((WorkflowActivity)lActivity.WorkflowObject).Outputs)
                                {
                                    lResultObjects.Add(lObjectDetail);
                                }
                            }
                        }
                        foreach (DesignWorkflowState lState in this.DesignStates)
                        {
                            lResultObjects.Add(lState);
                        }
                        foreach (DesignWorkflowVariable lVariable in this.DesignVariables)
                        {
                            lResultObjects.Add(lVariable);
                        }
                        break;
                    }
            }

            return lResultObjects;
        }

        /// <summary>
        /// Matching compares upper-cased names, so "Counter" and "COUNTER" find the same variable.
        /// Only the first match in list order is returned, and a null name returns null at once.
        /// </summary>
        public DesignWorkflowVariable GetDesignVariableWithName(string aName)
        {
            if (aName == null)
            {
                return null;
            }

            foreach (DesignWorkflowVariable lItem in this.myVariables)
            {
                // Variables without a workflow object or without a name are skipped rather than
                // matched.
                if (lItem.WorkflowObject != null && ((WorkflowVariable)lItem.WorkflowObject).Name != null &&
                    ((WorkflowVariable)lItem.WorkflowObject).Name.ToUpper().Equals(aName.ToUpper()))
                {
                    return lItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive first-match rule as the variable lookup, but reads the
        /// name through WorkflowElement.
        /// </summary>
        public DesignWorkflowState GetDesignStateWithName(string aName)
        {
            if (aName == null)
            {
                return null;
            }

            foreach (DesignWorkflowState lItem in this.myStates)
            {
                if (lItem.WorkflowObject != null && ((WorkflowElement)lItem.WorkflowObject).Name != null &&
                    ((WorkflowElement)lItem.WorkflowObject).Name.ToUpper().Equals(aName.ToUpper()))
                {
                    return lItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive first-match rule, reading the name through
        /// WorkflowActivity.
        /// </summary>
        public DesignWorkflowActivity GetDesignActivityWithName(string aName)
        {
            if (aName == null)
            {
                return null;
            }

            foreach (DesignWorkflowActivity lItem in this.myActivities)
            {
                if (lItem.WorkflowObject != null && ((WorkflowActivity)lItem.WorkflowObject).Name != null &&
                    ((WorkflowActivity)lItem.WorkflowObject).Name.ToUpper().Equals(aName.ToUpper()))
                {
                    return lItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the name lookups, this compares both activity names exactly, so case must match.
        /// Only the first link with that begin and end is returned.
        /// </summary>
        public DesignWorkflowSequenceLink GetDesignSequenceLink(string aBeginActivityName, string aEndActivityName)
        {
            if (aBeginActivityName == null || aEndActivityName == null)
            {
                return null;
            }

            foreach (DesignWorkflowSequenceLink lItem in this.mySequenceLinks)
            {
                if (lItem.BeginActivityName == aBeginActivityName && lItem.EndActivityName == aEndActivityName )
                {
                    return lItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects each link that has the activity at either end, so a link from an activity to
        /// itself is added only once. A null name returns null, and an unknown name returns an
        /// empty list.
        /// </summary>
        public List<DesignWorkflowSequenceLink> GetDesignSequenceLinks(string aActivityName)
        {
            if (aActivityName == null)
            {
                return null;
            }

            List<DesignWorkflowSequenceLink> lResultSequenceLinks = new List<DesignWorkflowSequenceLink>();

            foreach (DesignWorkflowSequenceLink lItem in this.mySequenceLinks)
            {
                if (lItem.BeginActivityName != aActivityName && lItem.EndActivityName != aActivityName)
                {
                    continue;
                }
                lResultSequenceLinks.Add(lItem);
            }

            return lResultSequenceLinks;
        }

        /// <summary>
        /// Predecessors come from each activity's SuccessorActivityNames, not from the sequence
        /// links. A null activity or one without a workflow object yields null instead of a list.
        /// </summary>
        public List<DesignWorkflowActivity> GetPredecessorDesignActivities(DesignWorkflowActivity aDesignActivity)
        {
            List<DesignWorkflowActivity> lResultActivities = new List<DesignWorkflowActivity>();

            if (aDesignActivity == null || aDesignActivity.WorkflowObject == null)
            {
                return null;
            }

            // A Begin activity is treated as its own predecessor: the result holds just that
            // activity.
            if (((WorkflowActivity)aDesignActivity.WorkflowObject).ActivityKind == WorkflowActivity.WorkflowActivityKind.Begin)
            {
                lResultActivities.Add(aDesignActivity);
                return lResultActivities;
            }

            // The predecessors are the activities that name this one among their successors.
            foreach (DesignWorkflowActivity lCurrentActivity in this.myActivities)
            {
                foreach (string lThisSuccessorActivityName in lCurrentActivity.SuccessorActivityNames)
                {
                    if (((WorkflowActivity)aDesignActivity.WorkflowObject).Name != null &&
                        ((WorkflowActivity)aDesignActivity.WorkflowObject).Name.ToUpper().Equals(lThisSuccessorActivityName.ToUpper()))
                    {
                        lResultActivities.Add(lCurrentActivity);
                        // Leaving the inner loop after the first matching name adds each
                        // predecessor at most once, even if it lists this activity several times.
                        break;
                    }
                }
            }

            return lResultActivities;
        }

        /// <summary>
        /// Activities without a workflow object are skipped, because their kind cannot be read.
        /// </summary>
        public List<DesignWorkflowActivity> GetDesignActivitiesWithKind(WorkflowActivity.WorkflowActivityKind aActivityKind)
        {
            List<DesignWorkflowActivity> lResultActivities = new List<DesignWorkflowActivity>();

            foreach (DesignWorkflowActivity lCurrentActivity in this.myActivities)
            {
                if (lCurrentActivity.WorkflowObject == null || ((WorkflowActivity)lCurrentActivity.WorkflowObject).ActivityKind != aActivityKind)
                {
                    continue;
                }

                lResultActivities.Add(lCurrentActivity);
            }

            return lResultActivities;
        }

        public override string GetName()
        {
            return this.Name;
        }

        #endregion

        #region build functions
        /// <summary>
        /// Besides appending, this sets the variable's back-reference to this design. The list is
        /// not checked for duplicates, so adding the same variable twice stores it twice.
        /// </summary>
        public void AddDesignVariable(DesignWorkflowVariable aDesignWorkflowVariable)
        {
            this.myVariables.Add(aDesignWorkflowVariable);
            aDesignWorkflowVariable.DesignWorkflow = this;
        }

        /// <summary>
        /// List.Remove drops only the first occurrence and does nothing if the variable is absent.
        /// </summary>
        public void RemoveVariable(DesignWorkflowVariable aDesignWorkflowVariable)
        {
            this.myVariables.Remove(aDesignWorkflowVariable);
        }

        /// <summary>
        /// The name is resolved by the case-insensitive lookup, so only the first matching variable
        /// is removed, and a null or unknown name leaves the list unchanged.
        /// </summary>
        public void RemoveVariable(string aDesignWorkflowVariableName)
        {
            DesignWorkflowVariable lVariable = this.GetDesignVariableWithName(aDesignWorkflowVariableName);
            if (lVariable == null)
            {
                return;
            }
            this.myVariables.Remove(lVariable);
        }

        /// <summary>
        /// Appends the state and points its DesignWorkflow at this design; duplicates are not
        /// checked.
        /// </summary>
        public void AddDesignState(DesignWorkflowState aDesignWorkflowState)
        {
            this.myStates.Add(aDesignWorkflowState);
            aDesignWorkflowState.DesignWorkflow = this;
        }

        public void RemoveState(DesignWorkflowState aDesignWorkflowState)
        {
            this.myStates.Remove(aDesignWorkflowState);
        }

        /// <summary>
        /// Removes the first state found by the case-insensitive name lookup, or nothing when no
        /// state matches.
        /// </summary>
        public void RemoveState(string aDesignWorkflowStateName)
        {
            DesignWorkflowState lState = this.GetDesignStateWithName(aDesignWorkflowStateName);
            if (lState == null)
            {
                return;
            }
            this.myStates.Remove(lState);
        }

        /// <summary>
        /// Appends the activity and points its DesignWorkflow at this design; duplicates are not
        /// checked.
        /// </summary>
        public void AddDesignActivity(DesignWorkflowActivity aDesignWorkflowActivity)
        {
            this.myActivities.Add(aDesignWorkflowActivity);
            aDesignWorkflowActivity.DesignWorkflow = this;
        }

        public void RemoveActivity(DesignWorkflowActivity aDesignWorkflowActivity)
        {
            this.myActivities.Remove(aDesignWorkflowActivity);
        }

        /// <summary>
        /// Removes the first activity found by the case-insensitive name lookup, or nothing when no
        /// activity matches.
        /// </summary>
        public void RemoveActivity(string aDesignWorkflowActivityName)
        {
            DesignWorkflowActivity lActivity = this.GetDesignActivityWithName(aDesignWorkflowActivityName);
            if (lActivity == null)
            {
                return;
            }
            this.myActivities.Remove(lActivity);
        }

        /// <summary>
        /// Appends the link and points its DesignWorkflow at this design; duplicates are not
        /// checked.
        /// </summary>
        public void AddDesignSequenceLink(DesignWorkflowSequenceLink aDesignWorkflowSequenceLink)
        {
            this.mySequenceLinks.Add(aDesignWorkflowSequenceLink);
            aDesignWorkflowSequenceLink.DesignWorkflow = this;
        }

        public void RemoveSequenceLink(DesignWorkflowSequenceLink aDesignWorkflowSequenceLink)
        {
            this.mySequenceLinks.Remove(aDesignWorkflowSequenceLink);
        }

        /// <summary>
        /// The link is found by exact begin and end names, so a pair that differs only in case
        /// removes nothing.
        /// </summary>
        public void RemoveSequenceLink(string aBeginActivityName, string aEndActivityName)
        {
            DesignWorkflowSequenceLink lSequenceLink = this.GetDesignSequenceLink(aBeginActivityName, aEndActivityName);
            if (lSequenceLink == null)
            {
                return;
            }
            this.mySequenceLinks.Remove(lSequenceLink);
        }
        #endregion

        #region serialization

        // The schemas that Load and LoadFromXmlString check a design against.
        private static readonly List<string> myDesignSchemaNames = new List<string>() {"raldelio.data.xsd.DesignWorkflowElement.xsd",
                        "raldelio.data.xsd.DesignWorkflow.xsd",
                        "raldelio.data.xsd.DesignWorkflowActivity.xsd",
                        "raldelio.data.xsd.DesignWorkflowSequenceBranch.xsd",
                        "raldelio.data.xsd.DesignWorkflowState.xsd",
                        "raldelio.data.xsd.DesignWorkflowVariable.xsd",
                        "raldelio.data.xsd.DesignWorkflowElementKind.xsd",
                        "raldelio.data.xsd.DesignWorkflowElementExecutionState.xsd",
                        "raldelio.data.xsd.DesignWorkflowElementExecutionStatus.xsd"};

        /// <summary>
        /// Validation errors go into the caller's log, and the check below reads that whole log.
        /// Errors or warnings already in the log before this call therefore also stop
        /// deserialization.
        /// </summary>
        public static DesignWorkflow Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            DesignWorkflow lLoadedDesignWorkflow = new DesignWorkflow();
            try
            {
                if (aIsCheckXml)
                {
                    // The file is parsed into an XDocument for validation and later read a second
                    // time by the serializer.
                    XDocument lXDocument = XDocument.Load(aFilePath);
                    XmlSchemaSet lXmlSchemaSet = null;
                    // The schema set is built from the listed resource names in the assembly
                    // loaded by the name "raldelio".
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, Assembly.Load("raldelio"),
                        myDesignSchemaNames);
                    lXDocument.Validate(lXmlSchemaSet,
                        delegate(object sender, ValidationEventArgs e)
                        {
                            // Each validation problem adds its own High-criticality error carrying
                            // the validator's message.
                            aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.",
                                    TaskResult.TaskResultCriticality.High, "", e.Message);
                        }
                    );
                }
                // If validation found a problem, the fresh default design from the start of the
                // method is returned instead.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer lXmlSerializer = new XmlSerializer(typeof(DesignWorkflow));
                    using StreamReader lStreamReader = new StreamReader(aFilePath);
                    // The using declaration disposes the reader when this block ends.
                    lLoadedDesignWorkflow = (DesignWorkflow)lXmlSerializer.Deserialize(XmlReader.Create(lStreamReader));
                }
            }
            catch (Exception lException)
            {
                // A missing file, malformed XML or a deserialization failure lands here and is
                // logged as a High-criticality exception, and the default design is returned.
                aLoadTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.High, "");
            }
            return lLoadedDesignWorkflow;
        }

        /// <summary>
        /// Unlike Load, this collects results in its own manual-mode log, so only problems found
        /// during this call stop deserialization, and a null caller log is allowed.
        /// </summary>
        public static DesignWorkflow LoadFromXmlString(string aXmlString, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            DesignWorkflow lLoadedDesignWorkflow = new DesignWorkflow();
            TaskLog lXmlSchemaCheckTaskLog = new TaskLog(TaskLog.LogMode.Manual);
            try
            {
                if (aIsCheckXml)
                {
                    XDocument lXDocument = XDocument.Parse(aXmlString);
                    XmlSchemaSet lXmlSchemaSet = null;
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, Assembly.Load("raldelio"),
                        myDesignSchemaNames);
                    lXDocument.Validate(lXmlSchemaSet,
                        delegate(object sender, ValidationEventArgs e)
                        {
                            lXmlSchemaCheckTaskLog.AddTaskError("Xml String not valid.",
                                    TaskResult.TaskResultCriticality.High, "", e.Message);
                        }
                    );
                }
                // Without a schema check this log is empty, so the string is deserialized
                // directly.
                if (!lXmlSchemaCheckTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer lXmlSerializer = new XmlSerializer(typeof(DesignWorkflow));
                    StringReader lStringReader = new StringReader(aXmlString);
                    lLoadedDesignWorkflow = (DesignWorkflow)lXmlSerializer.Deserialize(XmlReader.Create(lStringReader));
                }
            }
            catch (Exception lException)
            {
                lXmlSchemaCheckTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.High, "");
            }
            // The collected results, including any caught exception, are copied into the caller's
            // log only when one was given.
            if (aLoadTaskLog != null)
            {
                aLoadTaskLog.AddTaskResults(lXmlSchemaCheckTaskLog);
            }
            return lLoadedDesignWorkflow;
        }

        /// <summary>
        /// Returns true only after serialization completed. An empty path returns false without
        /// writing, and a null path throws inside the try, which also yields false.
        /// </summary>
        public bool SaveXml(string aFilePath)
        {
            StreamWriter lStreamWriter = null;
            try
            {
                if (aFilePath != "")
                {
                    // The extension is added only when the path has no dot anywhere, so
                    // "designs/flow" becomes "designs/flow.wkd", while a dot in a directory name
                    // also counts and prevents the extension from being added.
                    if (!aFilePath.Contains("."))
                    {
                        aFilePath += ".wkd";
                    }
                    string lDirectoryName = Path.GetDirectoryName(aFilePath);
                    // A path with no directory part gives an empty directory name and is written
                    // relative to the current directory.
                    if (!string.IsNullOrEmpty(lDirectoryName) && !Directory.Exists(lDirectoryName))
                    {
                        Directory.CreateDirectory(lDirectoryName);
                    }
                    XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                    // The append flag is false, so an existing file is overwritten, and the text
                    // is written as UTF-8.
                    lStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
                    lXmlSerializer.Serialize(lStreamWriter, this);
                    // The finally block still runs after this return and closes the writer, which
                    // flushes the XML to the file.
                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (lStreamWriter != null)
                {
                    lStreamWriter.Close();
                }
            }
            // Reached only when the path is empty.
            return false;
        }

        /// <summary>
        /// Returns an empty string if serialization throws, so an empty result means failure.
        /// Because the target is a StringWriter, the XML declaration names utf-16, and
        /// LoadFromXmlString reads this string back through a TextReader.
        /// </summary>
        public string ToXml()
        {
            // Serialisiert das Gesamte Objekt
            String lXmlString = "";
            StringWriter lStringWriter = null;
            try
            {
                XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                lStringWriter = new StringWriter();
                lXmlSerializer.Serialize(lStringWriter, this);
                lXmlString = lStringWriter.ToString();
            }
            catch
            {
            }
            finally
            {
                if (lStringWriter != null)
                {
                    lStringWriter.Close();
                }
            }
            return lXmlString;
        }
        #endregion
    }
}
