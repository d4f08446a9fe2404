using System;
using System.Xml.Serialization;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using raldelio.data.objects;
using raldelio.data;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
	/// <summary>
	/// Represents a workflow state.
	/// </summary>
	[XmlRoot(ElementName = "workflowState", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
	[XmlType("WorkflowState", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
	[Serializable()]
	public class WorkflowState : WorkflowElement
	{
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowState()
		{
			// The name takes the clock's tick count, e.g. "State_1234" for 1234 ticks, so two
			// states created in the same tick get the same name.
			Name = "State_" + DateTime.Now.Ticks.ToString();
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		/// <param name="aWorkflow">specifies the workflow to which this initialization corresponds.</param>
		public WorkflowState(Workflow aWorkflow)
		{
			// The naming is repeated because this constructor does not chain to the parameterless
			// one.
			Name = "State_" + DateTime.Now.Ticks.ToString();
			Workflow = aWorkflow;
		}

	}
}
