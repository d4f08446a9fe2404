/*
 * Represents a directed link between two design activities, held both as names, which are
 * serialized, and as activity references, which are not. The constructors fill the names from
 * given activities or resolve the activities from given names.
 */
using System.Xml.Serialization;

namespace pbl_bizLibBpm_blb.classes.workflows.design
{
    public class DesignWorkflowSequenceLink : DesignWorkflowElement
    {
        #region Constructors and Destructors

        /// <summary>
        /// After XML deserialization only the names are set; BeginActivity and EndActivity stay
        /// null because the serializer ignores them.
        /// </summary>
        public DesignWorkflowSequenceLink()
        {
        }

        public DesignWorkflowSequenceLink(DesignWorkflow aDesignWorkflow)
            : base(DesignWorkflowElementKind.DesignSequenceLink, aDesignWorkflow)
        {
        }

        public DesignWorkflowSequenceLink(DesignWorkflow aDesignWorkflow,
                                          DesignWorkflowActivity aBeginDesignWorkflowActivity,
                                          DesignWorkflowActivity aEndDesignWorkflowActivity)
            : base(DesignWorkflowElementKind.DesignSequenceLink, aDesignWorkflow)
        {
            BeginActivity = aBeginDesignWorkflowActivity;
            EndActivity = aEndDesignWorkflowActivity;

            // A null activity leaves its name null.
            if (BeginActivity != null)
                BeginActivityName = BeginActivity.GetName();

            if (EndActivity == null)
                return;

            EndActivityName = EndActivity.GetName();
        }

        public DesignWorkflowSequenceLink(DesignWorkflow aDesignWorkflow,
                                          string aBeginDesignWorkflowActivityName,
                                          string aEndDesignWorkflowActivityName)
            : base(DesignWorkflowElementKind.DesignSequenceLink, aDesignWorkflow)
        {
            BeginActivityName = aBeginDesignWorkflowActivityName;
            EndActivityName = aEndDesignWorkflowActivityName;

            // Resolution goes through the design workflow passed to the base; what comes back for
            // an unknown name depends on GetDesignActivityWithName.
            BeginActivity = DesignWorkflow.GetDesignActivityWithName(aBeginDesignWorkflowActivityName);
            EndActivity = DesignWorkflow.GetDesignActivityWithName(aEndDesignWorkflowActivityName);
        }

        #endregion

        #region Properties

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("beginActivityName")]
        public string BeginActivityName { get; set; }

        [XmlElement("endActivityName")]
        public string EndActivityName { get; set; }

        [XmlIgnore]
        public DesignWorkflowActivity BeginActivity { get; set; }

        [XmlIgnore]
        public DesignWorkflowActivity EndActivity { get; set; }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Built from the two activity names, not from Name: begin A and end B give Link_A_B, and a
        /// null name concatenates as empty, so a null begin name with end B gives Link__B.
        /// </summary>
        public override string GetName()
        {
            return "Link_" + BeginActivityName + "_" + EndActivityName;
        }

        #endregion
    }
}
