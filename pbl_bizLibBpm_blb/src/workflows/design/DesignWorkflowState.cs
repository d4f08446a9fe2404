/*
 * Design element of kind DesignState; it wraps an optional workflow object passed to the base and
 * reads it back with a cast in GetWorkflowState.
 */
using pbl_bizLibBpm_blb.classes.workflows.definition;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    public class DesignWorkflowState : DesignWorkflowElement
    {
        public DesignWorkflowState()
        {
        }

        public DesignWorkflowState(DesignWorkflow aDesignWorkflow)
            : base(DesignWorkflowElementKind.DesignState, aDesignWorkflow)
        {

        }

        public DesignWorkflowState(DesignWorkflow aDesignWorkflow,
                                   WorkflowVariable aWorkflowVariable)
            : base(DesignWorkflowElementKind.DesignState, aDesignWorkflow, aWorkflowVariable)
        {
            
        }

        /// <summary>
        /// A null workflow object returns null; any other type throws InvalidCastException.
        /// </summary>
        public WorkflowState GetWorkflowState()
        {
            return (WorkflowState)WorkflowObject;
        }
    }
}
