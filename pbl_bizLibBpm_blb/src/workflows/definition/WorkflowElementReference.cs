using System;
using System.Xml.Serialization;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
    /// <summary>
    /// Represents the reference to another <code>WorkflowElement</code>, being a <code>Workflow</code>, <code>Task</code> or <code>TaskAttribute</code>.
    /// </summary>
    [Serializable]
    [XmlType("WorkflowElementReference", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "workflowElementReference", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class WorkflowElementReference
    {
        #region Fields

        /// <summary>
        /// My <code>WorkflowElementKind</code> the reference.
        /// </summary>
        private WorkflowElement.WorkflowElementKind myWorkflowElementKind = WorkflowElement.WorkflowElementKind.None;

        /// <summary>
        /// My workflow identifier.
        /// </summary>
        private string myWorkflowId = "";

        /// <summary>
        /// My task identifier.
        /// </summary>
        private string myTaskId = "";

        /// <summary>
        /// My task attribute identifier.
        /// </summary>
        private string myTaskAttributeId = "";

        #endregion Fields

        #region Properties

        #region Xml Serialization

        /// <summary>
        /// Gets or sets my <code>WorkflowElementKind</code>.
        /// </summary>
        /// <value>
        /// My <code>WorkflowElementKind</code>.
        /// </value>
        [XmlElement("workflowElementKind")]
        public WorkflowElement.WorkflowElementKind WorkflowElementKind
        {
            // Defaults to None. The kind is not part of UniqueId, so references with equal ids but
            // different kinds share one key.
            get { return myWorkflowElementKind; }
            set { myWorkflowElementKind = value; }
        }

        /// <summary>
        /// Gets or sets my workflow identifier.
        /// </summary>
        /// <value>
        /// My workflow identifier.
        /// </value>
        [XmlElement("workflowId")]
        public string WorkflowId
        {
            // Ids start as empty strings, so an unset part adds nothing to UniqueId.
            get { return myWorkflowId; }
            set { myWorkflowId = value; }
        }

        /// <summary>
        /// Gets or sets my task identifier.
        /// </summary>
        /// <value>
        /// My task identifier.
        /// </value>
        [XmlElement("taskId")]
        public string TaskId
        {
            get { return myTaskId; }
            set { myTaskId = value; }
        }

        /// <summary>
        /// Gets or sets my task attribute identifier.
        /// </summary>
        /// <value>
        /// My task attribute identifier.
        /// </value>
        [XmlElement("taskAttributeId")]
        public string TaskAttributeId
        {
            get { return myTaskAttributeId; }
            set { myTaskAttributeId = value; }
        }

        /// <summary>
        /// Gets a unique identifier for this WorkflowElementReference.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        [XmlIgnore]
        public string UniqueId
        {
            // Lower-cased join of the three ids with '#', so ids differing only in case give the
            // same key and null ids count as empty. For example, workflow "WF1", task "T2" and no
            // attribute give "wf1#t2#". The value is not serialized and is rebuilt on every read.
            get { return string.Concat(myWorkflowId, "#", myTaskId, "#", myTaskAttributeId).ToLower(); }
        }

        #endregion Xml Serialization

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElementReference"/> class.
        /// </summary>
        public WorkflowElementReference()
        { }

        #endregion Constructors
    }
}
