using System;
using System.Xml.Serialization;

namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// Stores the actions trigger information.
    /// </summary>
    [XmlRoot(ElementName = "bpmActionTrigger", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("BpmActionTrigger", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [Serializable]
    public class BpmActionTrigger
    {
        #region Enumeration

        /// <summary>
        /// Available kinds of Action triggers
        /// </summary>
        public enum ActionTriggerKind
        {
            /// <summary>
            /// Not defined kind
            /// </summary>
            None,

            /// <summary>
            /// A time oriented Action
            /// </summary>
            Time,

            /// <summary>
            /// For Actions that trigger on a specific time after its predecessor
            /// </summary>
            Relative,

            /// <summary>
            /// For Actions reacting their configured business dependency
            /// </summary>
            Business
        }

        /// <summary>
        /// Define if there is an end condition for the repetition
        /// </summary>
        public enum ActionPeriodicityEndKind
        {
            /// <summary>
            /// There is not end condition for repetitions
            /// </summary>
            None,

            /// <summary>
            /// Indicates that the repetition end condition is date
            /// </summary>
            Date,

            /// <summary>
            /// Indicates that the repetition end condition is the maximum amount of occurences
            /// </summary>
            OccurenceNumber
        }

        /// <summary>
        /// Dependency condition: Started, Processed on dependent Action
        /// </summary>
        public enum DependencyConditionKind
        {
            /// <summary>
            /// Not defined
            /// </summary>
            None,

            /// <summary>
            /// For dependency on: Started
            /// </summary>
            Started,

            /// <summary>
            /// For dependency on: Processed
            /// </summary>
            Processsed
        }

        #endregion Enumeration

        #region Fields and Properties

        /// <summary>
        /// The kind of <code>BpmActionTrigger</code>
        /// </summary>
        private ActionTriggerKind myKind = ActionTriggerKind.Time;

        /// <summary>
        /// Gets or sets the Action trigger type.
        /// </summary>
        /// <value>
        /// The Action trigger type.
        /// </value>
        [XmlElement("kind")]
        public ActionTriggerKind Kind
        {
            // Defaults to Time, not None, both for new instances and when a loaded file has no
            // kind element. Trigger kinds are written to XML by member name, so renaming an enum
            // member breaks files already saved.
            get { return myKind; }
            set { myKind = value; }
        }

        /// <summary>
        /// The start time/date like, 11:45 PM or 01-01-2000 12:32AM
        /// </summary>
        private DateTime myStartDate;

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        [XmlElement("start.date")]
        public DateTime StartDate
        {
            // Holds DateTime.MinValue until set. The element name start.date is the stored form,
            // so renaming it breaks files already saved.
            get { return myStartDate; }
            set { myStartDate = value; }
        }

        #endregion Fields and Properties

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public BpmActionTrigger()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmActionTrigger"/> class.
        /// </summary>
        /// <param name="aActionTriggerKind">A specific kind of action trigger</param>
        public BpmActionTrigger(ActionTriggerKind aActionTriggerKind)
        {
            // Only the kind is set; the start date keeps its default.
            this.myKind = aActionTriggerKind;
        }

        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// Clone this Action trigger
        /// </summary>
        /// <returns>An ActionTrigger clone</returns>
        public BpmActionTrigger Clone()
        {
            // Copies only the kind and start date. DateTime is a value type, so the clone shares
            // nothing with this instance.
            return new BpmActionTrigger
            {
                Kind = this.Kind,
                StartDate = this.StartDate
            };
        }

        /// <summary>
        /// Evaluates if this Action should be triggered
        /// </summary>
        /// <returns>True if everything is ok, otherwise false</returns>
        public bool IsTriggered()
        {
            return true;
        }

        #endregion Public Functions
    }
}
