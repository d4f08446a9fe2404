/*
 * Wraps one ObjectAttribute as a design element of kind DesignActivityInput; the attribute is
 * handed to the base constructor and read back by GetWorkflowActivityInput with a cast.
 */
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    public class DesignWorkflowActivityInput : DesignWorkflowElement
    {
        #region Constructors and Destructors

        public DesignWorkflowActivityInput()
        {
        }

        public DesignWorkflowActivityInput(DesignWorkflow aDesignWorkflow,
                                           ObjectAttribute aWorkflowInput = null)
            : base(DesignWorkflowElementKind.DesignActivityInput, aDesignWorkflow, aWorkflowInput)
        {
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Null stays null; a workflow object of another type throws InvalidCastException.
        /// </summary>
        public ObjectAttribute GetWorkflowActivityInput()
        {
            return (ObjectAttribute) WorkflowObject;
        }

        #endregion
    }
}
