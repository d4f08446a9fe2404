using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using raldelio.data.objects;
using raldelio.business.tasks;
using raldelio.data;
using raldelio.data.references;
using System.Xml.Linq;
using raldelio.business.contacts;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
	/// <summary>
	/// Represents a workflow activity.
	/// </summary>
	[XmlRoot(ElementName = "workflowActivity", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
	[XmlType("WorkflowActivity", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
	[Serializable()]
	public class WorkflowActivity : WorkflowElement
	{
		/// <summary>
		/// Describes the kind of a workflow activity.
		/// </summary>
		[XmlType("WorkflowActivityKind", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
		[Serializable()]
		public enum WorkflowActivityKind
		{
			/// <summary>
			/// No kind
			/// </summary>
			None,
			/// <summary>
			/// Used to begin new sequence branch inside a flowchart or inside another branch
			/// </summary>
			Begin,
			/// <summary>
			/// Used to describe a kind of extension or ramifications inside a branch
			/// </summary>
			If,
			/// <summary>
			/// Used to describe a loop inside a branch
			/// </summary>
			While,
			/// <summary>
			/// Activity is a kind of business task
			/// </summary>
			BusinessTask,
			/// <summary>
			/// Used to end a sequence branch
			/// </summary>
			End
		}
		
		private string myUniqueName;
		private WorkflowActivityKind myActivityKind;
		private string myBusinessTaskId;
		private InformationReferenceSourceKind myBusinessTaskSourceKind;
		private string myOnProcessedWorkflowState;
		private List<ObjectAttribute> myInputs;
		private List<ObjectAttribute> myOutputs;
		
		/// <summary>
		/// Gets and sets the unique name, it is an machine name in the scope of the workflow which contains the activity.
		/// </summary>
		[XmlElement("uniqueName")]
		public string UniqueName
		{
			get
			{
				return myUniqueName;
			}
			set
			{
				myUniqueName = value;
			}
		}
		
		/// <summary>
		/// Gets and sets the kind of the workflow.
		/// </summary>
		[XmlElement("kind")]
		public WorkflowActivityKind ActivityKind
		{
			get
			{
				return myActivityKind;
			}
			set
			{
				myActivityKind = value;
			}
		}
		
		/// <summary>
		/// Gets and sets business task id.
		/// </summary>
		[XmlElement("businessTaskId")]
		public string BusinessTaskId
		{
			get
			{
				return myBusinessTaskId;
			}
			set
			{
				myBusinessTaskId = value;
			}
		}
		
		/// <summary>
		/// Gets and sets business task id source kind.
		/// </summary>
		[XmlElement("businessTaskSourceKind")]
		public InformationReferenceSourceKind BusinessTaskSourceKind
		{
			get
			{
				return myBusinessTaskSourceKind;
			}
			set
			{
				myBusinessTaskSourceKind = value;
			}
		}

		/// <summary>
		/// Gets and sets the workflow state to apply once the activity is processed.
		/// </summary>
		[XmlElement("onProcessedWorkflowState")]
		public string OnProcessedWorkflowState
		{
			get
			{
				return myOnProcessedWorkflowState;
			}
			set
			{
				myOnProcessedWorkflowState = value;
			}
		}
		
		/// <summary>
		/// Gets the workflow activity inputs. These are objects' attributes assigned to the business task inputs.
		/// </summary>
		[XmlArrayItem("input")]
		[XmlArray("inputs")]
		public List<ObjectAttribute> Inputs
		{
			get
			{
				// The list is created on first access, so callers and the serializer get an empty
				// list rather than null.
				if (myInputs == null)
				{
					myInputs = new List<ObjectAttribute>();
				}
				
				return myInputs;
			}
			set
			{
				myInputs = value;
			}
		}
		
		/// <summary>
		/// Gets the workflow activity outputs. These are objects' attributes assigned to the business task outputs.
		/// </summary>
		[XmlArray("outputs")]
		[XmlArrayItem("output")]
		public List<ObjectAttribute> Outputs
		{
			get
			{
				if (myOutputs == null)
				{
					myOutputs = new List<ObjectAttribute>();
				}
				
				return myOutputs;
			}
			set
			{
				myOutputs = value;
			}
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowActivity()
		{
			// The serializer needs this public parameterless constructor. The name takes the
			// clock's tick count, e.g. 1234 ticks give "Activity_1234", so two activities created
			// in the same tick get the same name.
			Name = "Activity_" + DateTime.Now.Ticks.ToString();
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowActivity(Workflow aWorkflow, BusinessTask aBusinessTask)
		{
			// This constructor does not chain to the parameterless one, so no Name is generated
			// here.
			Workflow = aWorkflow;
			
			// A null task leaves id, source kind and description unset. Unlike SetBusinessTask,
			// this constructor copies no inputs or outputs.
			if (aBusinessTask != null)
			{
				myBusinessTaskId = aBusinessTask.GetCompleteName();
				myBusinessTaskSourceKind = aBusinessTask.ReferenceSourceKind;
				Description = aBusinessTask.Description;
			}
		}
		
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowActivity(Workflow workflow)
		{
			Workflow = workflow;
		}

		/// <summary>
		/// Sets business task data.
		/// </summary>
		/// <param name="aBusinessTask">specifies the business task.</param>
		public void SetBusinessTask(BusinessTask aBusinessTask)
		{
			// A null task is ignored and the current inputs and outputs stay as they are.
			if (aBusinessTask != null)
			{
				myBusinessTaskId = aBusinessTask.GetCompleteName();
				myBusinessTaskSourceKind = aBusinessTask.ReferenceSourceKind;
				
				// Existing inputs are discarded before the task's inputs are copied, so calling
				// this twice does not duplicate them.
				Inputs.Clear();
				
				foreach (ObjectAttribute lInput in aBusinessTask.Inputs)
				{
					// A new area list is built for each item, and Clone is given only the Kind
					// area.
					List<ObjectAttribute.ObjectAttributeArea> lObjectAttributeAreas = new List<ObjectAttribute.ObjectAttributeArea>();
					lObjectAttributeAreas.Add(ObjectAttribute.ObjectAttributeArea.Information);
					// Going through AddInput gives each copy a generated name whenever Workflow is
					// set.
					AddInput(lInput.Clone(lObjectAttributeAreas));
				}
				
				Outputs.Clear();
				
				foreach (ObjectAttribute lOutput in aBusinessTask.Outputs)
				{
					List<ObjectAttribute.ObjectAttributeArea> lObjectAttributeAreas = new List<ObjectAttribute.ObjectAttributeArea>();
					lObjectAttributeAreas.Add(ObjectAttribute.ObjectAttributeArea.Information);
					AddOutput(lOutput.Clone(lObjectAttributeAreas));
				}
			}
		}
		
		/// <summary>
		/// Adds workflow activity input.
		/// </summary>
		/// <param name="aWorkflowActivityInput">specifies the workflow activity input.</param>
		public void AddInput(ObjectAttribute aWorkflowActivityInput)
		{
			// The input is added even without a workflow; in that case it keeps the name it came
			// with.
			Inputs.Add(aWorkflowActivityInput);

			if (Workflow == null)
			{
				return;
			}

			// Any name the caller set is replaced by a workflow-generated id of kind
			// ActivityInput.
			aWorkflowActivityInput.Name = Workflow.GetGeneratedId(WorkflowElementKind.ActivityInput);
		}
		
		/// <summary>
		/// Removes workflow activity input
		/// </summary>
		/// <param name="aWorkflowActivityInput">specifies the workflow activity input.</param>
		public void RemoveInput(ObjectAttribute aWorkflowActivityInput)
		{
			Inputs.Remove(aWorkflowActivityInput);
		}
		
		/// <summary>
		/// Adds workflow activity output.
		/// </summary>
		/// <param name="aWorkflowActivityOutput">specifies the workflow activity output.</param>
		public void AddOutput(ObjectAttribute aWorkflowActivityOutput)
		{
			Outputs.Add(aWorkflowActivityOutput);

			if (Workflow == null)
			{
				return;
			}

			// Any name the caller set is replaced by a workflow-generated id of kind
			// ActivityOutput.
			aWorkflowActivityOutput.Name = Workflow.GetGeneratedId(WorkflowElementKind.ActivityOutput);
		}
		
		/// <summary>
		/// Removes workflow activity output.
		/// </summary>
		/// <param name="aWorkflowActivityOutput">specifies the workflow activity output.</param>
		public void RemoveOutput(ObjectAttribute aWorkflowActivityOutput)
		{
			Outputs.Remove(aWorkflowActivityOutput);
		}
		
		/// <summary>
		/// Gets the activity input with specified name.
		/// </summary>
		/// <param name="aName">specifies the input name.</param>
		/// <returns>input activity.</returns>
		public ObjectAttribute GetInputWithName(string aName)
		{
			// A null name never matches.
			if (aName == null)
			{
				return null;
			}
			
			foreach(ObjectAttribute lInput in Inputs)
			{
				// The match ignores case and skips inputs with a null name. The first match wins,
				// so later inputs with the same name are never returned.
				if (lInput.Name != null && lInput.Name.ToUpper().Equals(aName.ToUpper()))
				{
					return lInput;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the value of an input with specified name. This function is useful for activity plugins.
		/// </summary>
		/// <param name="aName">specifies the input name.</param>
		/// <param name="aIndex">specifies the value index.</param>
		/// <returns>input activity.</returns>
		public string GetStringValueOfInputWithName(string aName, int aIndex)
		{
			string lString = "";
			
			ObjectAttribute lInputAttribute = GetInputWithName(aName);
			
			// A missing input or an index outside 0..Count-1 yields an empty string rather than
			// null or an exception. For example, with two values, index 2 returns "".
			if (lInputAttribute != null && aIndex >= 0 && aIndex < lInputAttribute.Values.Count)
			{
				lString = lInputAttribute.Values[aIndex];
			}
			
			return lString;
		}
		
		/// <summary>
		/// Gets the activity output with specified name.
		/// </summary>
		/// <param name="aName">specifies the output name.</param>
		/// <returns>found output.</returns>
		public ObjectAttribute GetOutputWithName(string aName)
		{
			if (aName == null)
			{
				return null;
			}
			
			foreach(ObjectAttribute lOutput in Outputs)
			{
				// Same rule as for inputs: case-insensitive, null names skipped, first match wins.
				if (lOutput.Name != null && lOutput.Name.ToUpper().Equals(aName.ToUpper()))
				{
					return lOutput;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the value of an output with specified name. This function is useful for activity plugins.
		/// </summary>
		/// <param name="aName">specifies the output name.</param>
		/// <param name="aIndex">specifies the value index.</param>
		/// <returns>input activity.</returns>
		public string GetStringValueOfOutputWithName(string aName, int aIndex)
		{
			string lString = "";
			
			ObjectAttribute lOutputAttribute = GetOutputWithName(aName);
			
			// A missing output or an out-of-range index yields an empty string.
			if (lOutputAttribute != null && aIndex >= 0 && aIndex < lOutputAttribute.Values.Count)
			{
				lString = lOutputAttribute.Values[aIndex];
			}
			
			return lString;
		}

	}
}
