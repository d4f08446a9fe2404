/*
 * Builds the design-time view of one workflow activity and keeps it in step with the
 * WorkflowActivity held as the base element's workflow object. The main constructor maps the
 * design kind onto the activity kind and resolves a business task for the task and conditional
 * kinds. It copies that task's inputs and outputs into design input and output elements, whose
 * attributes then become the activity's own inputs and outputs.
 */
using raldelio.business.tasks;
using raldelio.data.objects;
using raldelio.data.references;
using cor_runtime_wdl.business.universe;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    [Serializable]
    [XmlType("DesignWorkflowActivity", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "designWorkflowActivity", Namespace = "http://www.w3.org/2001/dkm.xsd",
             IsNullable = false)]
    public class DesignWorkflowActivity : DesignWorkflowElement
    {
        #region Constructors and Destructors

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; it leaves ActivityKind at None and
        /// the lists empty until deserialization fills them.
        /// </summary>
        public DesignWorkflowActivity()
        {
        }

        /// <summary>
        /// aRuntimeBusinessUniverse is read only for the BusinessTask, If and While kinds, where a
        /// task is looked up by unique name; If and While use fixed task names, BusinessTask uses
        /// aBusinessTaskId.
        /// </summary>
        public DesignWorkflowActivity(DesignWorkflow aDesignWorkflow,
                                      DesignWorkflowActivityKind aDesignWorkflowActivityKind,
                                      RuntimeBusinessUniverse aRuntimeBusinessUniverse, string aBusinessTaskId = "")
            : base(DesignWorkflowElementKind.DesignActivity, aDesignWorkflow)
        {
            // Set before the early return so the design kind is recorded even when the base
            // element holds no workflow object.
            ActivityKind = aDesignWorkflowActivityKind;

            if (WorkflowObject == null) return;

            var wWorkflowActivity = (WorkflowActivity) WorkflowObject;

            BusinessTask wBusinessTask = null;

            // None has no case, so it leaves the activity kind and source kind as the base left
            // them and resolves no task.
            switch (aDesignWorkflowActivityKind)
            {
                case DesignWorkflowActivityKind.Begin:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.Begin;
                    wWorkflowActivity.BusinessTaskSourceKind = InformationReferenceSourceKind.SourceId;
                    break;

                // The source kind is not set here; it comes only from the resolved task below, and
                // stays as the base left it if the lookup finds nothing.
                case DesignWorkflowActivityKind.BusinessTask:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.BusinessTask;
                    wWorkflowActivity.BusinessTaskId = aBusinessTaskId;
                    wBusinessTask = aRuntimeBusinessUniverse.GetBusinessTaskWithUniqueName(aBusinessTaskId);
                    break;

                case DesignWorkflowActivityKind.End:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.End;
                    wWorkflowActivity.BusinessTaskSourceKind = InformationReferenceSourceKind.SourceId;
                    break;

                case DesignWorkflowActivityKind.If:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.If;
                    wWorkflowActivity.BusinessTaskSourceKind = InformationReferenceSourceKind.SourceId;
                    wBusinessTask = aRuntimeBusinessUniverse.GetBusinessTaskWithUniqueName("Bpm_Conditional_Begin");
                    break;

                case DesignWorkflowActivityKind.While:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.While;
                    wWorkflowActivity.BusinessTaskSourceKind = InformationReferenceSourceKind.SourceId;
                    wBusinessTask = aRuntimeBusinessUniverse.GetBusinessTaskWithUniqueName("Bpm_Conditional_While");
                    break;

                case DesignWorkflowActivityKind.Switch:
                    wWorkflowActivity.ActivityKind = WorkflowActivity.WorkflowActivityKind.End;
                    wWorkflowActivity.BusinessTaskSourceKind = InformationReferenceSourceKind.SourceId;
                    break;
            }

            // With no resolved task (Begin, End, Switch, None, or a lookup that found nothing),
            // the activity keeps empty inputs and outputs and the source kind chosen in the
            // switch.
            if (wBusinessTask == null)
                return;

            // This replaces the source kind set above with the source kind of the resolved
            // task.
            wWorkflowActivity.BusinessTaskSourceKind = wBusinessTask.ReferenceSourceKind;

            // Adds one design input per task input, in task order, each on a copy of the task's
            // input; the workflow activity holds the same copies as its inputs and outputs.
            foreach (ObjectAttribute wInput in wBusinessTask.Inputs)
                myInputs.Add(new DesignWorkflowActivityInput(aDesignWorkflow, wInput.Clone()));

            foreach (ObjectAttribute wOutput in wBusinessTask.Outputs)
                myOutputs.Add(new DesignWorkflowActivityOutput(aDesignWorkflow, wOutput.Clone()));

            // ConvertAll builds new lists, so this must run after both loops, and attributes added
            // to Inputs or Outputs later do not reach the workflow activity unless these lists are
            // rebuilt; a task with two inputs and one output gives two and one entries.
            wWorkflowActivity.Inputs = myInputs.ConvertAll(wDesignInput => wDesignInput.GetWorkflowActivityInput());
            wWorkflowActivity.Outputs = myOutputs.ConvertAll(wDesignOutput => wDesignOutput.GetWorkflowActivityOutput());
        }

        #endregion

        #region Fields

        private List<string> mySuccessorActivityNames = new List<string>();
        private List<DesignWorkflowActivityInput> myInputs = new List<DesignWorkflowActivityInput>();
        private List<DesignWorkflowActivityOutput> myOutputs = new List<DesignWorkflowActivityOutput>();
        private DesignWorkflowActivityKind myActivityKind = DesignWorkflowActivityKind.None;

        #endregion

        #region Enumerations

        /// <summary>
        /// Design-side kinds; the constructor maps Begin, BusinessTask, End, If and While to the
        /// activity kind of the same name.
        /// </summary>
        public enum DesignWorkflowActivityKind
        {
            None,
            Begin,
            BusinessTask,
            End,
            If,
            While,
            Switch
        }

        #endregion

        #region Properties

        [XmlElement("activityKind")]
        public DesignWorkflowActivityKind ActivityKind
        {
            get => myActivityKind;
            set => myActivityKind = value;
        }

        [XmlArray("successorActivityNames")]
        [XmlArrayItem("successorActivityName")]
        public List<string> SuccessorActivityNames
        {
            // Never returns null: a null list, for example after the setter was given null, is
            // replaced by a new empty one and kept.
            get
            {
                if (mySuccessorActivityNames == null)
                    mySuccessorActivityNames = new List<string>();

                return mySuccessorActivityNames;
            }
            set => mySuccessorActivityNames = value;
        }

        [XmlArray("inputs")]
        [XmlArrayItem("input")]
        public List<DesignWorkflowActivityInput> Inputs
        {
            get => myInputs;
            set => myInputs = value;
        }

        [XmlArray("outputs")]
        [XmlArrayItem("output")]
        public List<DesignWorkflowActivityOutput> Outputs
        {
            get => myOutputs;
            set => myOutputs = value;
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// A null workflow object comes back as null; an object of another type throws
        /// InvalidCastException.
        /// </summary>
        public WorkflowActivity GetWorkflowActivity()
        {
            return (WorkflowActivity) WorkflowObject;
        }

        #endregion
    }
}
