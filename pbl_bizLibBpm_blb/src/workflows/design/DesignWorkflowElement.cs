using System.Xml.Serialization;
using raldelio.data.objects;
using pbl_bizLibBpm_blb.classes.workflows.definition;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
	/// <summary>
	/// Layout data for one diagram shape or link. Kind says what is drawn, and WorkflowObject holds
	/// the model item it shows.
	/// </summary>
	public abstract class DesignWorkflowElement
	{
		/// <summary>
		/// Describes the kind of a design element
		/// </summary>
		public enum DesignWorkflowElementKind
		{
			/// <summary>
			/// No kind
			/// </summary>
			None,
			/// <summary>
			/// Design of a workflow
			/// </summary>
			DesignWorkflow,
			/// <summary>
			/// Design of a workflow state
			/// </summary>
			DesignState,
			/// <summary>
			/// Design of a workflow variable
			/// </summary>
			DesignVariable,
			/// <summary>
			/// Design of a workflow activity
			/// </summary>
			DesignActivity,
			/// <summary>
			/// Design of an activity input
			/// </summary>
			DesignActivityInput,
			/// <summary>
			/// Design of an activity output
			/// </summary>
			DesignActivityOutput,
			/// <summary>
			/// Design of a link between two workflow activity
			/// </summary>
			DesignSequenceLink
		}
		
		/// <summary>
		/// The position starts at the origin, and width and height default to 0.
		/// </summary>
		private double myPosX = 0;
		private double myPosY = 0;
		private double myWidth;
		private double myHeight;
		/// <summary>
		/// The owning design is excluded from XML, so after reading it stays null until assigned
		/// again.
		/// </summary>
		private DesignWorkflow myDesignWorkflow;
		private DesignWorkflowElementKind myKind;
		/// <summary>
		/// Written under the element name matching its runtime type: variable, attribute, state,
		/// workflow or activity. The serializer rejects an object of any other type.
		/// </summary>
		private object myWorkflowObject;

		/// <summary>
		/// Gets or sets the design workflow.
		/// </summary>
		[XmlIgnore()]
		public DesignWorkflow DesignWorkflow
		{
			get
			{
				return myDesignWorkflow;
			}
			set
			{
				myDesignWorkflow = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the workflow object.
		/// </summary>
		[XmlElement("variable", typeof(WorkflowVariable))]
		[XmlElement("attribute", typeof(ObjectAttribute))]
		[XmlElement("state", typeof(WorkflowState))]
		[XmlElement("workflow", typeof(Workflow))]
		[XmlElement("activity", typeof(WorkflowActivity))]
		public object WorkflowObject
		{
			get
			{
				return myWorkflowObject;
			}
			set
			{
				myWorkflowObject = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the x-position.
		/// </summary>
		[XmlElement("posX")]
		public double PosX
		{
			get
			{
				return myPosX;
			}
			set
			{
				myPosX = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the y-position
		/// </summary>
		[XmlElement("posY")]
		public double PosY
		{
			get
			{
				return myPosY;
			}
			set
			{
				myPosY = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the element kind.
		/// </summary>
		[XmlAttribute("kind")]
		public DesignWorkflowElementKind Kind
		{
			get
			{
				return myKind;
			}
			set
			{
				myKind = value;
			}
		}

		/// <summary>
		/// Gets or sets the eleme width.
		/// </summary>
		[XmlElement("width")]
		public double Width
		{
			get
			{
				return myWidth;
			}
			set
			{
				myWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the eleme height.
		/// </summary>
		[XmlElement("height")]
		public double Height
		{
			get
			{
				return myHeight;
			}
			set
			{
				myHeight = value;
			}
		}

		/// <summary>
		/// Initializes members.
		/// </summary>
		public DesignWorkflowElement()
		{
		}

		/// <summary>
		/// Initializes members. Without a given object, an activity, state or variable gets a new
		/// one of its kind.
		/// </summary>
		public DesignWorkflowElement(DesignWorkflowElementKind aKind, DesignWorkflow aDesignWorkflow, object aWorkflowObject = null)
		{
			myKind = aKind;
			myDesignWorkflow = aDesignWorkflow;
			myWorkflowObject = aWorkflowObject;
			if (myWorkflowObject == null)
			{
				switch (aKind)
				{
					case DesignWorkflowElementKind.DesignActivity:
						myWorkflowObject = new WorkflowActivity();
						break;
					case DesignWorkflowElementKind.DesignState:
						myWorkflowObject = new WorkflowState();
						break;
					case DesignWorkflowElementKind.DesignVariable:
						myWorkflowObject = new WorkflowVariable();
						break;
				}
			}
		}
		
		/// <summary>
		/// Gets the design workflow element name.
		/// </summary>
		public virtual string GetName()
		{
			// Returns an empty string when no object is set or its type is neither of the two; a
			// Name that is itself null is passed through.
			if (WorkflowObject != null)
			{
				//  Could be a WorkflowElement like a sequence or an ObjectAttribute
				if (WorkflowObject is WorkflowElement)
				{
					return ((WorkflowElement)WorkflowObject).Name;	
				}
				
				if (WorkflowObject is ObjectAttribute)
				{
					return ((ObjectAttribute)WorkflowObject).Name;	
				}
			}
			
			return "";
		}
		
	}
}
