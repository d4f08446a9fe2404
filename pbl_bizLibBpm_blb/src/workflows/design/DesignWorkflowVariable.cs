/*
 * Design element of kind DesignVariable wrapping a WorkflowVariable; the two-argument constructor
 * hands the variable to the base and GetWorkflowVariable casts it back.
 */
using pbl_bizLibBpm_blb.classes.workflows.definition;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    public class DesignWorkflowVariable : DesignWorkflowElement
    {
        #region Constructors and Destructors

        public DesignWorkflowVariable()
        {
        }

        /// <summary>
        /// Creates the element without a variable, so the workflow object is whatever the base sets
        /// up.
        /// </summary>
        public DesignWorkflowVariable(DesignWorkflow aDesignWorkflow)
            : base(DesignWorkflowElementKind.DesignVariable, aDesignWorkflow)
        {
            
        }

        public DesignWorkflowVariable(DesignWorkflow aDesignWorkflow,
                                      WorkflowVariable aWorkflowVariable)
            : base(DesignWorkflowElementKind.DesignVariable, aDesignWorkflow, aWorkflowVariable)
        {
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Null stays null; another type throws InvalidCastException.
        /// </summary>
        public WorkflowVariable GetWorkflowVariable()
        {
            return (WorkflowVariable) WorkflowObject;
        }

        #endregion
    }
}
