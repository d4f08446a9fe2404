using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.Serialization;

using raldelio.system;


using raldelio.data.information;
using raldelio.data.objects;

namespace raldelio.system.tasks
{
    /// <summary>
    /// Represents a task (ex: a script from a plug-in, ...).
    /// </summary>
    [Serializable]
    [XmlRoot(IsNullable = false, ElementName = "task", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlType("Task", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class Task : BaseObject
    {
        private float myCurrentIndex = 0;
        private float myMaximumIndex = 1;
        private string myCurrentStep = "";
        private ObjectDetail myDetail = new ObjectDetail();
        private List<ObjectAttribute> myInputs = new List<ObjectAttribute>();
        private List<ObjectAttribute> myOutputs = new List<ObjectAttribute>();

        /// <summary>
        /// Gets or sets the current step of the task execution.
        /// </summary>
        [XmlElement(ElementName = "currentStep")]
        public string CurrentStep
        {
            get { return myCurrentStep; }
            set { myCurrentStep = value; }
        }

        /// <summary>
        /// Gets or sets the current index of the task execution.
        /// </summary>
        [XmlElement(ElementName = "currentIndex")]
        public float CurrentIndex
        {
            get { return myCurrentIndex; }
            set { myCurrentIndex = value; }
        }

        /// <summary>
        /// Gets or sets the maximum index of the task execution.
        /// </summary>
        [XmlElement(ElementName = "maximumIndex")]
        public float MaximumIndex
        {
            get { return myMaximumIndex; }
            set { myMaximumIndex = value; }
        }

        /// <summary>
        /// The possible State of the task.
        /// </summary>
        [Serializable]
        [XmlType("TaskExecutionState", Namespace = "http://www.w3.org/2001/dkm.xsd")]
        public enum TaskExecutionState
        {
            /// <summary>
            /// An execution state : "None".
            /// </summary>
            None = 0,

            /// <summary>
            /// An execution state : "Pending".
            /// </summary>
            Pending = 1,

            /// <summary>
            /// An execution state : "Ended".
            /// </summary>
            Ended = 2
        }

        private TaskExecutionState myState;

        /// <summary>
        /// Gets or sets the state of the task.
        /// </summary>
        [XmlElement(ElementName = "state")]
        public TaskExecutionState State
        {
            get
            {
                return myState;
            }
            set
            {
                myState = value;
            }
        }

        /// <summary>
        /// Get the corresponding TaskExecutionState depending on a string.
        /// </summary>
        public static TaskExecutionState GetTaskExecutionState( string aTaskExecutionStateString )
        {
            // Matching ignores case, so "ended" and "Ended" give the same state. Any unrecognised
            // text gives None rather than failing, but a null string throws when ToUpper is called
            // on it.
            switch( aTaskExecutionStateString.ToUpper() )
            {
                case "ENDED":
                    return TaskExecutionState.Ended;
                case "PENDING":
                    return TaskExecutionState.Pending;
                default:
                    return TaskExecutionState.None;
            }
        }

        /// <summary>
        /// When in the "Ended" state, the detailled status of the task.
        /// </summary>
        [Serializable]
        [XmlType("TaskExecutionStatus", Namespace = "http://www.w3.org/2001/dkm.xsd")]
        public enum TaskExecutionStatus
        {
            /// <summary>
            /// An execution status when the task status is unknown.
            /// </summary>
            None = 0,

            /// <summary>
            /// An execution status : "Nothing has been done".
            /// </summary>
            NothingDone = 1,

            /// <summary>
            /// An execution status : "Processing".
            /// </summary>
            Processing = 2,

            /// <summary>
            /// An execution status : "Waiting".
            /// </summary>
            Waiting = 3,

            /// <summary>
            /// An execution status : "Queueing".
            /// </summary>
            Queueing = 4,

            /// <summary>
            /// An execution status : "Stopped".
            /// </summary>
            Stopped = 5,

            /// <summary>
            /// An execution status : "Stopped because an exception occurred".
            /// </summary>
            Stopped_Exception = 6,

            /// <summary>
            /// An execution status : "Stopped because an error occurred".
            /// </summary>
            Stopped_Error = 7,

            /// <summary>
            /// An execution status : "Stopped by user request".
            /// </summary>
            Stopped_User = 8,

            /// <summary>
            /// An execution status : "Completed successfully".
            /// </summary>
            Completed = 9
        }

        private TaskExecutionStatus myStatus;

        /// <summary>
        /// Gets or sets the status of the task.
        /// </summary>
        [XmlElement(ElementName = "status")]
        public TaskExecutionStatus Status
        {
            get
            {
                return myStatus;
            }
            set
            {
                myStatus = value;
            }
        }

        /// <summary>
        /// Get the corresponding TaskExecutionStatus depending on a string.
        /// </summary>
        public static TaskExecutionStatus GetTaskExecutionStatus( string aTaskExecutionStatusString )
        {
            // Matching ignores case. "NothingDone" and "None" have no case here, so they come back
            // as None. The error and exception statuses are read from the plural spellings
            // "STOPPED_ERRORS" and "STOPPED_EXCEPTIONS". A null string throws.
            switch( aTaskExecutionStatusString.ToUpper() )
            {
                case "COMPLETED":
                    return TaskExecutionStatus.Completed;
                case "STOPPED":
                    return TaskExecutionStatus.Stopped;
                case "PROCESSING":
                    return TaskExecutionStatus.Processing;
                case "QUEUEING":
                    return TaskExecutionStatus.Queueing;
                case "STOPPED_ERRORS":
                    return TaskExecutionStatus.Stopped_Error;
                case "STOPPED_EXCEPTIONS":
                    return TaskExecutionStatus.Stopped_Exception;
                case "STOPPED_USER":
                    return TaskExecutionStatus.Stopped_User;
                case "WAITING":
                    return TaskExecutionStatus.Waiting;
                default:
                    return TaskExecutionStatus.None;
            }
        }

        /// <summary>
        /// Gets or sets the task detail and content.
        /// </summary>
        [XmlElement(ElementName = "detail")]
        public ObjectDetail Detail
        {
            get { return myDetail; }
            set { myDetail = value; }
        }

        /// <summary>
        /// Gets or sets Gets the task inputs.
        /// </summary>
        [XmlArray(ElementName = "inputs")]
        [XmlArrayItem(ElementName = "input")]
        public List<ObjectAttribute> Inputs
        {
            get
            {
                if( myInputs == null )
                {
                    myInputs = new List<ObjectAttribute>();
                }
                return myInputs;
            }
            set { myInputs = value; }
        }

        /// <summary>
        /// Gets or sets the task outputs.
        /// </summary>
        [XmlArray(ElementName = "outputs")]
        [XmlArrayItem(ElementName = "output")]
        public List<ObjectAttribute> Outputs
        {
            get
            {
                if( myOutputs == null )
                {
                    myOutputs = new List<ObjectAttribute>();
                }
                return myOutputs;
            }
            set { myOutputs = value; }
        }

        /// <summary>
        /// A simple constructor.
        /// </summary>
        public Task() : base( "Task_", business.entities.BasicBusinessEntity.Task )
        {
        }

        /// <summary>
        /// Determines wether the task has one or more configurable input(s) or output(s) with the corresponding data configuration level.
        /// </summary>
        /// <param name="aInformationSpecificationLevel">The data configuration level.</param>
        /// <returns>The indicator.</returns>
        public bool IsConfigurable( InformationSpecificationLevel aInformationSpecificationLevel = InformationSpecificationLevel.Runtime )
        {
            List<ObjectAttribute> lObjectAttributes = new List<ObjectAttribute>();
            lObjectAttributes.AddRange( myInputs );
            // Outputs of Contained kind are left out of the check, but every input counts.
            lObjectAttributes.AddRange( myOutputs.Where( (x) => x.InformationCarrierKind != InformationCarrier.InformationCarrierKind.Data ) );
            // A task with nothing to check is reported as not configurable. It does not count as
            // vacuously true.
            if( lObjectAttributes.Count == 0 ) return false;
            // Every attribute gathered above must support the requested level. One missing level
            // makes the whole task non-configurable.
            foreach( ObjectAttribute lObjectAttribute in lObjectAttributes )
            {
                if( !lObjectAttribute.ValueSpecificationLevels.Has( aInformationSpecificationLevel ) )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the input with the given name.
        /// </summary>
        public ObjectAttribute GetInputWithName( string aName )
        {
            // A null name matches nothing. Attributes whose own Name is null are skipped instead
            // of compared.
            if( aName == null ) return null;
            foreach( ObjectAttribute lObjectAttribute in this.Inputs )
            {
                // The comparison ignores case, and the first match in list order wins when several
                // inputs share a name.
                if( lObjectAttribute.Name != null && lObjectAttribute.Name.ToUpper().Equals( aName.ToUpper() ) ) return lObjectAttribute;
            }
            return null;
        }

        /// <summary>
        /// Gets the value of the input with the given name.
        /// </summary>
        public string GetStringValueOfInputWithName( string aName, int aIndex )
        {
            string lResult = "";
            ObjectAttribute lObjectAttribute = this.GetInputWithName( aName );
            // An unknown name or an index outside the values gives the empty string, never null or
            // an exception.
            if( lObjectAttribute != null && aIndex >= 0 && aIndex < lObjectAttribute.Values.Count )
            {
                lResult = lObjectAttribute.Values[aIndex];
            }
            return lResult;
        }

        /// <summary>
        /// Gets the output with the given name.
        /// </summary>
        public ObjectAttribute GetOutputWithName( string aName )
        {
            if( aName == null ) return null;
            foreach( ObjectAttribute lObjectAttribute in this.Outputs )
            {
                if( lObjectAttribute.Name != null && lObjectAttribute.Name.ToUpper().Equals( aName.ToUpper() ) ) return lObjectAttribute;
            }
            return null;
        }

        /// <summary>
        /// Gets the value of the output with the given name.
        /// </summary>
        public string GetStringValueOfOutputWithName( string aName, int aIndex )
        {
            string lResult = "";
            ObjectAttribute lObjectAttribute = this.GetOutputWithName( aName );
            // An unknown name or an index outside the values gives the empty string, never null or
            // an exception.
            if( lObjectAttribute != null && aIndex >= 0 && aIndex < lObjectAttribute.Values.Count )
            {
                lResult = lObjectAttribute.Values[aIndex];
            }
            return lResult;
        }

        /// <summary>
        /// Determines wether this task has at least one input which is compatible with one of the given attributes.
        /// </summary>
        public bool HasCompatibleInputs( List<ObjectAttribute> someObjectAttributes )
        {
            // A null list, or a task with no inputs, counts as compatible. Because of the
            // non-short-circuit "|", myInputs.Count is read even when the list is null.
            if( someObjectAttributes == null | myInputs.Count == 0 ) return true;
            foreach( ObjectAttribute lInputObjectAttribute in myInputs )
            {
                foreach( ObjectAttribute lObjectAttribute in someObjectAttributes )
                {
                    // One compatible pair of attributes is enough to return true.
                    bool lCheck = lInputObjectAttribute.IsCompatibleWith( lObjectAttribute );
                    if( lCheck ) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks for each input object attribute in the database, those which are not available into this Task then copy them.
        /// </summary>
        public void UpdateInputs( List<ObjectAttribute> someAttributes )
        {
            if( someAttributes != null )
            {
                foreach( ObjectAttribute lSourceObjectAttribute in someAttributes )
                {
                    // The lookup matches the source Name against the target Name, without
                    // regard to case. Sources with no matching input are ignored, so nothing is
                    // ever added here.
                    ObjectAttribute lTargetObjectAttribute = this.GetInputWithName( lSourceObjectAttribute.Name );
                    if( lTargetObjectAttribute != null )
                    {
                        lTargetObjectAttribute.SetValues( lSourceObjectAttribute.Values );
                        // The configuration is assigned by reference here, unlike UpdateOutputs,
                        // which stores a clone.
                        lTargetObjectAttribute.Configuration = lSourceObjectAttribute.Configuration;
                    }
                }
            }
        }

        /// <summary>
        /// Checks for each output object attribute in the database, those which are not available into this Task then copy them.
        /// </summary>
        public void UpdateOutputs( List<ObjectAttribute> someAttributes )
        {
            if( someAttributes != null )
            {
                foreach( ObjectAttribute lSourceObjectAttribute in someAttributes )
                {
                    // The lookup matches the source Name against the target Name. Outputs with
                    // no match are ignored, not added.
                    ObjectAttribute lTargetObjectAttribute = this.GetOutputWithName( lSourceObjectAttribute.Name );
                    if( lTargetObjectAttribute != null )
                    {
                        lTargetObjectAttribute.SetValues( lSourceObjectAttribute.Values );
                        lTargetObjectAttribute.Configuration = lSourceObjectAttribute.Configuration.Clone();
                    }
                }
            }
        }

        /// <summary>
        /// Checks for each output object attribute in the database (execpt ObjectAttributeInformationCarrierKind.Value ones), those which are not available into this Task then copy them.
        /// </summary>
        public void UpdateNonValueOutputs( List<ObjectAttribute> someAttributes )
        {
            // Unlike UpdateOutputs, a null list is not guarded here and will throw.
            foreach( ObjectAttribute lSourceObjectAttribute in someAttributes )
            {
                // Contained outputs keep their current values and configuration.
                if( lSourceObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Data ) continue;
                ObjectAttribute lTargetObjectAttribute = this.GetOutputWithName( lSourceObjectAttribute.UniqueName );
                if( lTargetObjectAttribute != null )
                {
                    lTargetObjectAttribute.SetValues( lSourceObjectAttribute.Values );
                    lTargetObjectAttribute.Configuration = lSourceObjectAttribute.Configuration.Clone();
                }
            }
        }

        /// <summary>
        /// Updates the absolute path of the directories of the inputs of Task.
        /// </summary>
        /// <param name="aRelativePath">The absolute path of the file to use as reference to compute the paths.</param>
        public void UpdateAbsolutePaths( string aRelativePath )
        {
            foreach( ObjectAttribute lObjectAttribute in myInputs )
            {
                if( lObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile )
                {
                    // File inputs are expected to hold a RepositoryFile, since the cast throws on
                    // any other value type.
                    data.repository.RepositoryFile lRepositoryFile = (data.repository.RepositoryFile)lObjectAttribute.GetValue();
                    if( lRepositoryFile != null )
                    {
                        // Path and Paths are both resolved against the same reference path, and
                        // the result is written back through SetValue.
                        lRepositoryFile.Path = data.repository.RepositoryFile.GetAbsolutePath( lRepositoryFile.Path, aRelativePath );
                        lRepositoryFile.Paths = data.repository.RepositoryFile.GetAbsolutePath( lRepositoryFile.Paths, aRelativePath );
                        lObjectAttribute.SetValue( lRepositoryFile );
                    }
                }
            }
            foreach( ObjectAttribute lObjectAttribute in myOutputs )
            {
                if( lObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile )
                {
                    data.repository.RepositoryFile lRepositoryFile = (data.repository.RepositoryFile)lObjectAttribute.GetValue();
                    if( lRepositoryFile != null )
                    {
                        lRepositoryFile.Path = data.repository.RepositoryFile.GetAbsolutePath( lRepositoryFile.Path, aRelativePath );
                        lRepositoryFile.Paths = data.repository.RepositoryFile.GetAbsolutePath( lRepositoryFile.Paths, aRelativePath );
                        lObjectAttribute.SetValue( lRepositoryFile );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the "node" display of the code of the data task object.
        /// </summary>
        /// <returns>The code to add to the browser display.</returns>
        public string GetTextNode( string aNodeName, string aIndent )
        {
            string lResult = "";

            // Each level adds one tab in front of the caller's indent, and child keys are built as
            // "node:child", e.g. "task:title".
            lResult = lResult + aIndent + aNodeName + "\n";
            lResult = lResult + "\t" + aIndent + aNodeName + ":name=\"" + Name + "\"\n";
            lResult += Title.GetTextNode( aNodeName + ":title", "\t" + aIndent );
            lResult += Description.GetTextNode( aNodeName + ":description", "\t" + aIndent );
            lResult += myDetail.GetTextNode( aNodeName + ":detail", "\t" + aIndent );
            // Inputs and outputs are written in list order, each under the shared ":inputs" or
            // ":outputs" key.
            foreach( ObjectAttribute lObjectAttribute in myInputs ) lResult += lObjectAttribute.GetTextNode( aNodeName + ":inputs", "\t" + aIndent );
            foreach( ObjectAttribute lObjectAttribute in myOutputs ) lResult += lObjectAttribute.GetTextNode( aNodeName + ":outputs", "\t" + aIndent );

            return lResult;
        }
    }
}
