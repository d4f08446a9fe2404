using System;
using System.Xml.Serialization;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using raldelio.data.objects;
using raldelio.data;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
	/// <summary>
	/// Represents a workflow variable.
	/// </summary>
	[XmlRoot(ElementName = "workflowVariable", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
	[XmlType("WorkflowVariable", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
	[Serializable()]
	public class WorkflowVariable : WorkflowElement
	{
		private ObjectAttribute myValue;
		
		/// <summary>
		/// Gets or sets the variable value.
		/// </summary>
		[XmlElement("value")]
		public ObjectAttribute Value
		{
			get
			{
				return myValue;
			}
			set
			{
				myValue = value;
			}
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowVariable()
		{
			Name = "Variable_" + DateTime.Now.Ticks.ToString();
			// A new variable holds a string-typed value, so Value is not null after this
			// constructor.
			Value = new ObjectAttribute(ObjectAttributeValueType.Text);
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		/// <param name="aWorkflow">specifies the workflow to which this initialization corresponds.</param>
		public WorkflowVariable(Workflow aWorkflow) : this()
		{
			// This constructor chains to the parameterless one, so Name and Value are
			// initialized here as well.
			Workflow = aWorkflow;
		}

	}
}
