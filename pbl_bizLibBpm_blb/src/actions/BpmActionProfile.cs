using raldelio.business.entities;
using raldelio.business.tasks;
using raldelio.data.@global;
using raldelio.data.objects;
using raldelio.system.tasks;
using raldelio.system.tracking;
using cor_runtime_wdl.application.actions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using pbl_bizLibBpm_blb.classes.workflows.definition;

namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// BPM Action Profile
    /// </summary>
    [Serializable]
    [XmlType("BpmActionProfile", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "bpmActionProfile", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class BpmActionProfile : BaseObject
    {
        /// <summary>
        /// Action Profile Kind (Task or Workflow)
        /// </summary>
        public enum ProfileKind
        {
            /// <summary>
            /// Action Profile performs a <see cref = "BusinessTask">Business Task</see>
            /// </summary>
            BusinessTask,
            /// <summary>
            /// Action Profile performs a <see cref = "Workflow">Business Workflow</see>
            /// </summary>
            Workflow
        }

        /// <summary>
        /// Business Task attached with Action Profile
        /// </summary>
        private BusinessTask myBusinessTask;

        /// <summary>
        /// Business Workflow attached with Action Profile
        /// </summary>
        private Workflow myWorkflow;

        /// <summary>
        /// Action Profile Kind
        /// </summary>
        private ProfileKind myKind;

        /// <summary>
        /// Flag if <see cref = "BpmActionProfile">Action Profile</see> is the default profile for its underlying <see cref = "ActionExecutor">Action Executor</see>
        /// </summary>
        private bool myIsDefault;

        /// <summary>
        /// Action Priority
        /// </summary>
        private ActionPriority myPriority;

        /// <summary>
        /// Constructor
        /// </summary>
        public BpmActionProfile()
            : base("ActionProfile_", BasicBusinessEntity.ActionProfile)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aBusinessTask"><see cref = "BusinessTask">Business Action</see> of the Action Profile</param>
        public BpmActionProfile(BusinessTask aBusinessTask) : this()
        {
            myBusinessTask = aBusinessTask;
            myKind = ProfileKind.BusinessTask;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aWorkflow"><see cref = "Workflow">Business Workflow</see> of the Action Profile</param>
        public BpmActionProfile(Workflow aWorkflow) : this()
        {
            myWorkflow = aWorkflow;
            myKind = ProfileKind.Workflow;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aActionProfileKind"><see cref = "BpmActionProfile.ProfileKind">Kind</see> of the Action Profile</param>
        public BpmActionProfile(ProfileKind aActionProfileKind) : this()
        {
            myKind = aActionProfileKind;
        }

        /// <summary>
        /// <see cref = "BpmActionProfile.ProfileKind">Kind</see> of the Action Profile
        /// </summary>
        [XmlElement("kind")]
        public ProfileKind Kind
        {
            get => myKind;
            set => myKind = value;
        }

        /// <summary>
        /// Flag if the action profile is the default profile for its <see cref = "BpmActionProfile.ProfileKind">Kind</see>
        /// </summary>
        [XmlElement("isDefault")]
        public bool IsDefault
        {
            get => myIsDefault;
            set => myIsDefault = value;
        }

        /// <summary>
        /// <see cref = "BusinessTask">Business Task</see>
        /// </summary>
        [XmlElement("businessTask")]
        public BusinessTask BusinessTask
        {
            get => myBusinessTask;
            set => myBusinessTask = value;
        }

        /// <summary>
        /// <see cref = "Workflow">Business Workflow</see>
        /// </summary>
        [XmlElement("workflow")]
        public Workflow Workflow
        {
            get => myWorkflow;
            set => myWorkflow = value;
        }

        /// <summary>
        /// Action Priority
        /// </summary>
        [XmlElement("priority")]
        public ActionPriority Priority
        {
            get => myPriority;
            set => myPriority = value;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Copy of the Action Profile</returns>
        public BpmActionProfile Clone()
        {
            // Description and Title are cloned, so they must not be null. The business task is
            // cloned when present, the workflow is shared, and IsDefault is not assigned, so it
            // takes its default.
            var wProfile = new BpmActionProfile
                               {
                                   Description = Description.Clone(),
                                   Title = Title.Clone(),
                                   BusinessTask = BusinessTask == null ? null : BusinessTask.Clone(),
                                   Workflow = Workflow,
                                   Priority = Priority,
                                   Kind = Kind
                               };

            return wProfile;
        }

        /// <summary>
        /// Checks if Action Profile has <see cref = "ObjectAttribute">Object Attributes</see> compatible with its <see cref = "BusinessTask">Business Task</see> inputs
        /// </summary>
        /// <param name = "someObjectAttributes">Series of <see cref = "ObjectAttribute">Object Attributes</see> to check for compatibility</param>
        /// <returns>True if the <see cref = "ObjectAttribute">Object Attributes</see> collection is compatible with the <see cref = "BusinessTask">Business Task</see> inputs</returns>
        public bool HasCompatibleInputs(List<ObjectAttribute> someObjectAttributes)
        {
            // Without inputs to check or an attached task, the result is always false, even for a
            // workflow profile.
            if (someObjectAttributes == null || myBusinessTask == null)
                return false;

            return myBusinessTask.HasCompatibleInputs(someObjectAttributes);
        }


        /// <summary>
        /// Updates <see cref = "TaskLog">Task Log</see> object with information about the Action Executor mapped on the Action Profile
        /// </summary>
        /// <param name = "aTaskLog"><see cref = "TaskLog">Task Log</see> object to update</param>
        /// <param name = "aVariantKey">Variant language key to use in the retrieval of Action descriptions</param>
        public void UpdateTaskLog(
            TaskLog aTaskLog, 
            string aVariantKey = "en")
        {
            // A null log is ignored rather than rejected.
            if (aTaskLog == null)
                return;

            // Any kind other than BusinessTask takes the workflow branch. A missing task or
            // workflow leaves whatever Task the log already had.
            switch (Kind)
            {
                case ProfileKind.BusinessTask:
                    if (BusinessTask != null)
                        aTaskLog.Task = BusinessTask.ToTask();

                    break;
                default:
                    if (Workflow != null)
                        aTaskLog.Task = Workflow.ToTask();

                    break;
            }

            // Titles are rewritten only when the log has a task, whether newly set or already
            // present.
            if (aTaskLog.Task == null)
            {
                return;
            }

            string wName = "";

            // Lookup order: the profile's "*" label, then the profile's variant label, then the
            // task's "*" label, then the task's variant label. The first non-empty one wins.
            wName = Title.GetLabel("*");
            if (string.IsNullOrEmpty(wName)) 
                wName = Title.GetLabel(aVariantKey);
            if (string.IsNullOrEmpty(wName)) 
                wName = aTaskLog.Task.Title.GetLabel("*");
            if (string.IsNullOrEmpty(wName)) 
                wName = aTaskLog.Task.Title.GetLabel(aVariantKey);

            // The task title is replaced by a single "*" value. Other language variants are
            // dropped, and an empty result is stored as is.
            aTaskLog.Task.Title = new GlobalObjectAttribute
            {
                Values = new List<GlobalObjectAttributeValue>
                {
                    new GlobalObjectAttributeValue("*", wName)
                }
            };

            // The description follows the same four-step fallback, and the result replaces the
            // task description with a single "*" value.
            wName = Description.GetLabel("*");
            if (string.IsNullOrEmpty(wName))
                wName = Description.GetLabel(aVariantKey);
            if (string.IsNullOrEmpty(wName)) 
                wName = aTaskLog.Task.Description.GetLabel("*");
            if (string.IsNullOrEmpty(wName))
                wName = aTaskLog.Task.Description.GetLabel(aVariantKey);

            aTaskLog.Task.Description = new GlobalObjectAttribute
            {
                Values = new List<GlobalObjectAttributeValue>
                {
                    new GlobalObjectAttributeValue("*", wName)
                }
            };
        }
    }
}
