/*
 * Wraps one ObjectAttribute as a design element of kind DesignActivityOutput; the attribute is
 * handed to the base constructor and read back by GetWorkflowActivityOutput with a cast.
 */
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    public class DesignWorkflowActivityOutput : DesignWorkflowElement
    {
        #region Constructors and Destructors

        public DesignWorkflowActivityOutput()
        {
        }

        public DesignWorkflowActivityOutput(DesignWorkflow aDesignWorkflow,
                                            ObjectAttribute aWorkflowOutput = null)
            : base(DesignWorkflowElementKind.DesignActivityOutput, aDesignWorkflow, aWorkflowOutput)
        {
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Null stays null; a workflow object of another type throws InvalidCastException.
        /// </summary>
        public ObjectAttribute GetWorkflowActivityOutput()
        {
            return (ObjectAttribute) WorkflowObject;
        }

        #endregion
    }
}
