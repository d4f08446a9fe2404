using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using raldelio.business.entities;
using raldelio.data.information;
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// Stores an user defined Action.
    /// </summary>
    [XmlType("BpmAction", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot("bpmAction", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [Serializable]
    public class BpmAction : BaseObject
    {
        #region Fields and properties

        /// <summary>
        /// The Action trigger
        /// </summary>
        private BpmActionTrigger myActionTrigger = null;

        /// <summary>
        /// Gets or sets the action trigger.
        /// </summary>
        /// <value>
        /// The action trigger.
        /// </value>
        [XmlElement("actionTrigger")]
        public BpmActionTrigger ActionTrigger
        {
            // May be null: the constructors accept a missing trigger and nothing here supplies
            // one.
            get { return myActionTrigger; }
            set { myActionTrigger = value; }
        }

        /// <summary>
        /// The Actor list
        /// </summary>
        private List<BpmActionActor> myActors = new List<BpmActionActor>();

        /// <summary>
        /// Gets or sets the Actors list.
        /// </summary>
        /// <value>
        /// The Actors list.
        /// </value>
        [XmlArray("Actors"), XmlArrayItem("Actor")]
        public List<BpmActionActor> Actors
        {
            // The field starts as an empty list, but the setter accepts null, so a non-null list
            // is not guaranteed after assignment.
            get { return myActors; }
            set { myActors = value; }
        }

        /// <summary>
        /// The Action profile
        /// </summary>
        private BpmActionProfile myActionProfile = new BpmActionProfile();

        /// <summary>
        /// Gets or sets the action profile.
        /// </summary>
        /// <value>
        /// The action profile.
        /// </value>
        [XmlElement("profile")]
        public BpmActionProfile ActionProfile
        {
            // Starts non-null, but the setter accepts null, which the methods below treat as
            // having no profile.
            get { return myActionProfile; }
            set { myActionProfile = value; }
        }

        #endregion Fields and properties

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BpmAction() : base("Action_", BasicBusinessEntity.Action)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmAction"/> class.
        /// </summary>
        /// <param name="aActionProfile">A specific BPM Action profile</param>
        /// <param name="aActionTrigger">A specific Action trigger</param>
        /// <param name="someActors">A set of actors for this Action</param>
        public BpmAction(BpmActionProfile aActionProfile = null, BpmActionTrigger aActionTrigger = null, List<BpmActionActor> someActors = null)
            : this()
        {
            // A call with no arguments binds to the parameterless constructor, not this one. Here
            // the base setup from this() runs first, then null actors or a null profile are
            // replaced with empty ones so both stay non-null.
            this.myActionTrigger = aActionTrigger;
            this.myActors = someActors ?? new List<BpmActionActor>();
            this.myActionProfile = aActionProfile ?? new BpmActionProfile();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmAction"/> class.
        /// </summary>
        /// <param name="aActionProfileKind">A specific BPM profile reference.</param>
        /// <param name="aActionTrigger">A specific Action trigger</param>
        /// <param name="someActors">A set of actors for this Action</param>
        public BpmAction(BpmActionProfile.ProfileKind aActionProfileKind, BpmActionTrigger aActionTrigger = null, List<BpmActionActor> someActors = null) 
            : this(new BpmActionProfile(aActionProfileKind), aActionTrigger, someActors)
        {
        }

        #endregion Constructors

        #region Public functions

        /// <summary>
        /// Determines whether [has compatible inputs] [the specified some object attributes].
        /// </summary>
        /// <param name="someObjectAttributes">The some object attributes.</param>
        /// <returns><c>true</c> if the profile has the compatible inputs [the specified some object attributes]; otherwise, <c>false</c>.</returns>
        public bool HasCompatibleInputs(List<ObjectAttribute> someObjectAttributes)
        {
            // Missing inputs or a missing profile count as compatible, so the answer is true
            // rather than a failure.
            if (someObjectAttributes == null || (this.myActionProfile == null))
            {
                return true;
            }
            return this.myActionProfile.HasCompatibleInputs(someObjectAttributes);
        }

        /// <summary>
        /// Determines whether this instance is configurable.
        /// </summary>
        /// <param name="aInformationSpecificationLevel">A <code>InformationSpecificationLevel</code> reference</param>
        /// <returns>True if is configurable, false if not</returns>
        public bool IsConfigurable(InformationSpecificationLevel aInformationSpecificationLevel = InformationSpecificationLevel.All)
        {
            // Only a profile of kind BusinessTask can be configurable. The specification level
            // defaults to List.
            if ((this.myActionProfile == null) || (this.myActionProfile.Kind != BpmActionProfile.ProfileKind.BusinessTask))
            {
                return false;
            }
            return this.myActionProfile.BusinessTask.IsConfigurable(aInformationSpecificationLevel);
        }

        #endregion Public functions
    }
}
