using System;
using System.Xml.Serialization;
using raldelio.data.@global;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
    /// <summary>
    /// Represents an element in the workflow definition, being a <code>Workflow</code>, <code>Task</code> or <code>TaskAttribute</code>.
    /// </summary>
    [Serializable]
    public abstract class WorkflowElement
    {
        /// <summary>
        /// Represents the different kinds of instances of the <code>WorkflowElement</code>.
        /// </summary>
        [Serializable]
        [XmlType("WorkflowElementKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
        public enum WorkflowElementKind
        {
            /// <summary>
            /// Represents a none element.
            /// </summary>
            None = 0,
            /// <summary>
            /// Represents a workflow element.
            /// </summary>
            Workflow = 1,
            /// <summary>
            /// Represents a workflow input element.
            /// </summary>
            WorkflowInput = 2,
            /// <summary>
            /// Represents a workflow output element.
            /// </summary>
            WorkflowOutput = 3,
            /// <summary>
            /// Represents a activity element.
            /// </summary>
            Activity = 4,
            /// <summary>
            /// Represents a activity input element.
            /// </summary>
            ActivityInput = 5,
            /// <summary>
            /// Represents a activity output element.
            /// </summary>
            ActivityOutput = 6,
            /// <summary>
            /// Represents a sequence linking element.
            /// </summary>
            SequenceLink = 7,
            /// <summary>
            /// Represents the state element.
            /// </summary>
            State = 8,
            /// <summary>
            /// Represents the variable element.
            /// </summary>
            Variable = 9
        }

        #region Fields

        /// <summary>
        /// My <code>Workflow</code>.
        /// </summary>
        private Workflow myWorkflow;

        /// <summary>
        /// My name reference.
        /// </summary>
        private string myName;

        /// <summary>
        /// My <code>GlobalObjectAttribute</code> title holder.
        /// </summary>
        private GlobalObjectAttribute myTitle;

        /// <summary>
        /// My <code>GlobalObjectAttribute</code> description holder.
        /// </summary>
        private GlobalObjectAttribute myDescription;

        /// <summary>
        /// My element kind.
        /// </summary>
        private WorkflowElementKind myKind;

        #endregion Fields

        #region Properties

        #region Xml Serialization

        /// <summary>
        /// Gets or sets my name reference.
        /// </summary>
        /// <value>
        /// My name reference.
        /// </value>
        [XmlAttribute("name")]
        public string Name
        {
            // Name and Kind are written as XML attributes, while Title and Description are child
            // elements. Changing either form breaks files already saved.
            get { return myName; }
            set { myName = value; }
        }

        /// <summary>
        /// Gets or sets my <code>WorkflowElementKind</code> .
        /// </summary>
        /// <value>
        /// My <code>WorkflowElementKind</code> .
        /// </value>
        [XmlAttribute("kind")]
        public WorkflowElementKind Kind
        {
            // When never set, the kind is None (0). Kind members are written to XML by name, not
            // number, so renaming one breaks files already saved.
            get { return myKind; }
            set { myKind = value; }
        }

        /// <summary>
        /// Gets or sets my <code>GlobalObjectAttribute</code> title.
        /// </summary>
        /// <value>
        /// My <code>GlobalObjectAttribute</code> title.
        /// </value>
        [XmlElement("title")]
        public GlobalObjectAttribute Title
        {
            // May be null; nothing here creates a title.
            get { return myTitle; }
            set { myTitle = value; }
        }

        /// <summary>
        /// Gets or sets my <code>GlobalObjectAttribute</code> description.
        /// </summary>
        /// <value>
        /// My <code>GlobalObjectAttribute</code> description.
        /// </value>
        [XmlElement("description")]
        public GlobalObjectAttribute Description
        {
            get { return myDescription; }
            set { myDescription = value; }
        }

        #endregion Xml Serialization

        /// <summary>
        /// Gets or sets my <code>Workflow</code>.
        /// </summary>
        /// <value>
        /// My <code>Workflow</code>.
        /// </value>
        [XmlIgnore]
        public Workflow Workflow
        {
            // Not written to XML, so after loading this back-reference stays null until something
            // assigns it.
            get { return myWorkflow; }
            set { myWorkflow = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElement"/> class.
        /// </summary>
        public WorkflowElement()
        { }

        #endregion Constructors
    }
}
