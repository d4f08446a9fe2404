using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using raldelio.data.objects;
using raldelio.data;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
	/// <summary>
	/// Represents a workflow sequence branch meaning a sequence of workflow activities. We need this class to realize ramifications (e.g. if-else) and while inside a workflow.
	/// </summary>
	[XmlRoot(ElementName = "workflowSequenceBranch", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
	[XmlType("WorkflowSequenceBranch", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
	[Serializable()]
	public class WorkflowSequenceBranch : WorkflowElement
	{
		/// <summary>
		/// The lists start empty rather than null, so a fresh branch can be searched and extended
		/// at once.
		/// </summary>
		private List<WorkflowActivity> myActivities = new List<WorkflowActivity>();
		private List<WorkflowSequenceBranch> mySubBranches = new List<WorkflowSequenceBranch>();
		private List<String> mySubBranchReferences = new List<String>();
		
		/// <summary>
		/// Gets or sets activities.
		/// </summary>
		[XmlArrayItem("activity")]
		[XmlArray("activities")]
		public List<WorkflowActivity> Activities
		{
			get
			{
				return myActivities;
			}
			set
			{
				myActivities = value;
			}
		}

		/// <summary>
		/// Gets or sets sub branches.
		/// </summary>
		[XmlArrayItem("subBranch")]
		[XmlArray("subBranches")]
		public List<WorkflowSequenceBranch> SubBranches
		{
			get
			{
				return mySubBranches;
			}
			set
			{
				mySubBranches = value;
			}
		}
		
		/// <summary>
		/// Gets or sets all branches and sub branches, this list is helpfull to search for activities.
		/// </summary>
		[XmlArray("subBranchReferences")]
		[XmlArrayItem("subBranchReference")]
		public List<String> SubBranchReferences
		{
			get
			{
				return mySubBranchReferences;
			}
			set
			{
				mySubBranchReferences = value;
			}
		}
		
		/// <summary>
		/// Initializes members.
		/// </summary>
		public WorkflowSequenceBranch()
		{
			Name = "Branch_" + DateTime.Now.Ticks.ToString();
		}
		
		/// <summary>
		/// Gets all activities of this branch including underlieing sub branches
		/// </summary>
		/// <returns>list of activities.</returns>
		public List<WorkflowActivity> GetActivities()
		{
			// A copy is taken, so adding to the result leaves Activities unchanged.
			List<WorkflowActivity> lActivities = new List<WorkflowActivity>(Activities);
			
			// The order is this branch's own activities first, then each sub branch depth-first in
			// list order. GetActivityIndex depends on this order.
			foreach (WorkflowSequenceBranch lBranch in mySubBranches)
			{
				lActivities.AddRange(lBranch.GetActivities());
			}
			
			return lActivities;
		}
		
		/// <summary>
		/// Gets an activity with specified name
		/// </summary>
		/// <param name="aActivityName">specifies the activity name.</param>
		/// <param name="aIsWholeWorkflow">specifies if the whole workflow should be search or only a branch.</param>
		/// <returns>workflow activity.</returns>
		public WorkflowActivity GetActivity(string aActivityName, bool aIsWholeWorkflow)
		{
			List<WorkflowActivity> lActivities = null;
			
			if (aIsWholeWorkflow)
			{
				// A whole-workflow search starts from the workflow's root branch, so Workflow must
				// be set.
				lActivities = Workflow.SequenceBranch.GetActivities();
			}
			else
			{
				lActivities = GetActivities();
			}
			
			foreach(WorkflowActivity lActivity in lActivities)
			{
				// The comparison ignores case, and the first match in depth-first order wins. Both
				// the activity names and aActivityName must be non-null.
				if (lActivity.Name.ToUpper() == aActivityName.ToUpper())
				{
					return lActivity;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Gets the index of an activity found with specified activity name. The index search is done on the whole workflow.
		/// </summary>
		/// <param name="aActivityName"></param>
		/// <returns>index of activity.</returns>
		public int GetActivityIndex(string aActivityName)
    	{
    		// The index is a position in the flattened list for the whole workflow. For example,
    		// root activities A and B plus a sub branch holding C give C index 2. The result is -1
    		// when no activity matches.
    		List<WorkflowActivity> lActivities = Workflow.SequenceBranch.GetActivities();
    		WorkflowActivity lActivity = GetActivity(aActivityName, true);
    		
    		if (lActivity != null)
    		{
    			return lActivities.IndexOf(lActivity);
    		}
    		
    		return -1;
    	}
		
		/// <summary>
		/// Adds a new branch.
		/// </summary>
		/// <returns>new branch.</returns>
		public WorkflowSequenceBranch AddSubBranch()
		{
			// The new branch is not added to SubBranchReferences.
			WorkflowSequenceBranch lSquenceBranch = new WorkflowSequenceBranch();
			lSquenceBranch.Workflow = Workflow;

			SubBranches.Add(lSquenceBranch);
			return lSquenceBranch;
		}
		
		/// <summary>
		/// Adds a new activity with begin kind.
		/// </summary>
		/// <returns>activity.</returns>
		public WorkflowActivity AddBeginActivity()
		{
			WorkflowActivity lActivity = new WorkflowActivity();
			// The begin activity shares this branch's workflow, so its AddInput and AddOutput can
			// generate ids.
			lActivity.Workflow = Workflow;
			lActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.Begin;
			myActivities.Add(lActivity);
			
			return lActivity;
		}
		
		/// <summary>
		/// Adds an activity if it is not null.
		/// </summary>
		/// <param name="aActivity"></param>
		public void AddActivity(WorkflowActivity aActivity)
		{
			// A null activity is dropped without error.
			if (aActivity == null)
			{
				return;
			}
			
			myActivities.Add(aActivity);
		}
	}
	
}
