using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using raldelio.system.script;
using raldelio.system;


using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.objects;

namespace raldelio.business.tasks
{
    /// <summary>
    /// Represents a business task (ex: half spring pumping).
    /// </summary>
    [Serializable]
    [XmlRoot(IsNullable = false, ElementName = "businessTask", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlType("BusinessTask", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class BusinessTask : system.tasks.Task
    {
        /// <summary>
        /// A type of business task possible property.
        /// </summary>
        [Serializable]
        [XmlType("BusinessTaskPropertyKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
        public enum BusinessTaskPropertyKind
        {
            Input = 0,

            Output = 1
        }

        /// <summary>
        /// The script interpreter used to execute the business task.
        /// </summary>
        protected ScriptInterpreter myExecutionScriptInterpreter;

        /// <summary>
        /// Gets or sets the business library name of the business task.
        /// </summary>
        [XmlIgnore]
        public string BusinessLibraryName { get; set; }

        /// <summary>
        /// Gets or sets the unique name of the business task.
        /// <remarks>
        /// The form is usually : "GroupName$ClassName$MethodName"
        /// </remarks>
        /// </summary>
        [XmlElement("uniqueName")]
        public string UniqueName
        {
            get { return myUniqueName; }
            set { myUniqueName = value; }
        }
        private string myUniqueName;

        /// <summary>
        /// Gets or sets the url of the business task image.
        /// </summary>
        [XmlElement("imageUrl")]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the information reference source kind of the business task (Library, ...).
        /// </summary>
        [XmlElement("sourceKind")]
        public InformationReferenceSourceKind ReferenceSourceKind { get; set; }

        /// <summary>
        /// Gets or sets the group name of the business task.
        /// </summary>
        [XmlElement("groupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the class name of the business task.
        /// </summary>
        [XmlElement("className")]
        public string ClassName { get; set; }

        /// <summary>
        /// Gets or sets the value ot the indexing state of the business task.
        /// <remarks>
        /// A business task can be invoked in two different ways. first, as any method (MethodInvoke), second as a subscript of an attribute (MethodGet, ...).
        /// The second case as to define a special keyword which is unique to the library.
        /// </remarks>
        /// </summary>
        [XmlElement("isIndexed")]
        public bool IsIndexed { get; set; }

        /// <summary>
        /// Gets or sets the value ot the execution state the business task.
        /// <remarks>
        /// This value is to define if a BusinessTask as to be executed with a cron, or is called by the user. Beginning at Cor#4, a cron is also considered as a user.
        /// </remarks>
        /// </summary>
        [XmlElement("isExecutable")]
        public bool IsExecutable { get; set; }



        /// <summary>
        /// A simple constructor.
        /// </summary>
        public BusinessTask()
        {
            myUniqueName = "";
            IsIndexed = false;
            IsExecutable = false;
        }


        /// <summary>
        /// Gets the fully-qualified name of the business task built with group, class and method name.
        /// </summary>
        /// <returns>the fully-qualified name of the business task</returns>
        public string GetCompleteName()
        {
            string lResult = "";
            // With no group the result is just the upper-cased Name, e.g. group "g" and name "run"
            // give "G$RUN". A null Name throws.
            if( GroupName != null ) lResult = lResult + GroupName.ToUpper() + "$";
            lResult = lResult + Name.ToUpper();
            return lResult;
        }


        /// <summary>
        /// Repairs the inputs and outputs of this task from the given task.
        /// </summary>
        /// <remarks>
        /// The other task has to be the not modified version to make the repair works.
        /// </remarks>
        public void Repair( BusinessTask aDefinitionBusinessTask )
        {
            // A null definition leaves this task untouched.
            if( aDefinitionBusinessTask == null ) return;
            if( !string.IsNullOrEmpty( aDefinitionBusinessTask.UniqueName ) )
            {
                // UniqueName is only replaced when it differs without regard to case, so a
                // case-only difference keeps the local spelling. An empty definition name never
                // overwrites it.
                if( this.UniqueName == null || this.UniqueName.ToLower() != aDefinitionBusinessTask.UniqueName.ToLower() )
                {
                    this.UniqueName = aDefinitionBusinessTask.UniqueName;
                }
            }
            // Title and Description always come from the definition, cloned so the two tasks do
            // not share them.
            Title = aDefinitionBusinessTask.Title.Clone();
            Description = aDefinitionBusinessTask.Description.Clone();

            // Inputs whose name no longer exists in the definition are removed. The index steps
            // back so the element that moves into the slot is not skipped.
            for( int i = 0; i < Inputs.Count; i++ )
            {
                ObjectAttribute lInputObjectAttribute = Inputs[i];
                ObjectAttribute lInputDefinitionObjectAttribute = aDefinitionBusinessTask.GetInputWithName( lInputObjectAttribute.Name );
                if( lInputDefinitionObjectAttribute == null )
                {
                    Inputs.RemoveAt( i );
                    i--;
                }
                else
                {
                    // Input repair also covers Configuration. Output repair below leaves
                    // Configuration alone.
                    lInputObjectAttribute.Repair( lInputDefinitionObjectAttribute, new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.Identification, ObjectAttribute.ObjectAttributeArea.ValueContraints, ObjectAttribute.ObjectAttributeArea.Indexation, ObjectAttribute.ObjectAttributeArea.ValueContraints, ObjectAttribute.ObjectAttributeArea.Information } );
                }
            }
            // This runs after the removal pass, so definition inputs missing here are appended as
            // clones at the end of the list.
            foreach( ObjectAttribute lInputDefinitionObjectAttribute in aDefinitionBusinessTask.Inputs )
            {
                ObjectAttribute lInputObjectAttribute = this.GetInputWithName( lInputDefinitionObjectAttribute.Name );
                if( lInputObjectAttribute == null )
                {
                    Inputs.Add( lInputDefinitionObjectAttribute.Clone() );
                }
            }

            // Obsolete outputs are dropped with the same step-back so no element is skipped.
            for( int i = 0; i < Outputs.Count; i++ )
            {
                ObjectAttribute lOutputObjectAttribute = Outputs[i];
                ObjectAttribute lOutputDefinitionObjectAttribute = aDefinitionBusinessTask.GetOutputWithName( lOutputObjectAttribute.Name );

                if( lOutputDefinitionObjectAttribute == null )
                {
                    Outputs.RemoveAt( i );
                    i--;
                    continue;
                }
                lOutputObjectAttribute.Repair( lOutputDefinitionObjectAttribute, new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.Identification, ObjectAttribute.ObjectAttributeArea.ValueContraints, ObjectAttribute.ObjectAttributeArea.Indexation, ObjectAttribute.ObjectAttributeArea.ValueContraints } );
            }
            // Definition outputs missing here are appended as clones after the surviving ones.
            foreach( ObjectAttribute lOutputDefinitionObjectAttribute in aDefinitionBusinessTask.Outputs )
            {
                ObjectAttribute lOutputObjectAttribute = this.GetOutputWithName( lOutputDefinitionObjectAttribute.Name );
                if( lOutputObjectAttribute == null )
                {
                    Outputs.Add( lOutputDefinitionObjectAttribute.Clone() );
                }
            }
        }


        /// <summary>
        /// Initializes the business task with the given task from the library (or database).
        /// </summary>
        public void Initialize( BusinessTask aDictionaryBusinessTask )
        {
            // Both branches copy the same value, so this is a plain copy that includes null.
            if( aDictionaryBusinessTask.BusinessLibraryName == null ) this.BusinessLibraryName = null;
            else this.BusinessLibraryName = aDictionaryBusinessTask.BusinessLibraryName;
            if( aDictionaryBusinessTask.GroupName == null ) this.GroupName = null;
            else this.GroupName = aDictionaryBusinessTask.GroupName;
            if( aDictionaryBusinessTask.ClassName == null ) this.ClassName = null;
            else this.ClassName = aDictionaryBusinessTask.ClassName;
            this.CreationDate = aDictionaryBusinessTask.CreationDate;
            // Title and Description are assigned by reference, so they are shared with the source
            // task.
            this.Description = aDictionaryBusinessTask.Description;
            this.Title = aDictionaryBusinessTask.Title;
            this.Id = aDictionaryBusinessTask.Id;
            this.IsExecutable = aDictionaryBusinessTask.IsExecutable;
            this.IsIndexed = aDictionaryBusinessTask.IsIndexed;

            this.ReferenceSourceKind = aDictionaryBusinessTask.ReferenceSourceKind;
            this.Name = aDictionaryBusinessTask.Name;
            this.UniqueName = aDictionaryBusinessTask.UniqueName;
            this.LastModificationDate = aDictionaryBusinessTask.LastModificationDate;

            // The existing attributes are replaced, not merged. Each source attribute is cloned
            // whole (All areas), so it keeps its name.
            this.Inputs = new List<ObjectAttribute>();
            // Input ObjectAttributes
            foreach( ObjectAttribute lSourceObjectAttribute in aDictionaryBusinessTask.Inputs )
            {
                this.Inputs.Add( lSourceObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
            // Output ObjectAttributes
            this.Outputs = new List<ObjectAttribute>();
            foreach( ObjectAttribute lSourceObjectAttribute in aDictionaryBusinessTask.Outputs )
            {
                this.Outputs.Add( lSourceObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
        }


        /// <summary>
        /// Creates a copy of this BusinessTask.
        /// </summary>
        /// <returns>the copy</returns>
        public BusinessTask Clone()
        {
            // Detail, Description and Title are shared by reference with the original.
            // SpecificationLevels is copied into a new list, and the attributes are cloned below.
            BusinessTask lNewBusinessTask = new BusinessTask
            {
                BasicBusinessEntity = this.BasicBusinessEntity,
                BusinessLibraryName = this.BusinessLibraryName,
                ClassName = this.ClassName,
                CreationDate = this.CreationDate,
                Detail = this.Detail,
                CurrentIndex = this.CurrentIndex,
                CurrentStep = this.CurrentStep,
                Description = this.Description,
                GroupName = this.GroupName,
                Id = this.Id,
                ImageUrl = this.ImageUrl,
                IsExecutable = this.IsExecutable,
                IsIndexed = this.IsIndexed,
                Visibility = this.Visibility,
                LastModificationDate = this.LastModificationDate,
                MaximumIndex = this.MaximumIndex,
                Name = this.Name,
                ReferenceSourceKind = this.ReferenceSourceKind,
                SpecificationLevels = new List<InformationSpecificationLevel>( this.SpecificationLevels ),
                State = this.State,
                Status = this.Status,
                Title = this.Title,
                UniqueName = this.UniqueName
            };
            foreach( ObjectAttribute lObjectAttribute in this.Inputs )
            {
                lNewBusinessTask.Inputs.Add( lObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
            foreach( ObjectAttribute lObjectAttribute in this.Outputs )
            {
                lNewBusinessTask.Outputs.Add( lObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
            return lNewBusinessTask;
        }

        /// <summary>
        /// Converts this BusinessTask to a Task.
        /// </summary>
        /// <returns>the copy</returns>
        public system.tasks.Task ToTask()
        {
            // Library identity, such as UniqueName, GroupName, ClassName and Id, is not carried
            // over. The new Task takes its own base defaults from its constructor.
            system.tasks.Task lNewTask = new system.tasks.Task
            {
                CreationDate = this.CreationDate,
                Detail = this.Detail,
                CurrentIndex = this.CurrentIndex,
                CurrentStep = this.CurrentStep,
                Description = this.Description,
                LastModificationDate = this.LastModificationDate,
                MaximumIndex = this.MaximumIndex,
                Name = this.Name,
                State = this.State,
                Status = this.Status,
                Title = this.Title
            };

            foreach( ObjectAttribute lObjectAttribute in this.Inputs )
            {
                lNewTask.Inputs.Add( lObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
            foreach( ObjectAttribute lObjectAttribute in this.Outputs )
            {
                lNewTask.Outputs.Add( lObjectAttribute.Clone( new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.All } ) );
            }
            return lNewTask;
        }

        /// <summary>
        /// Checks the connection between the objectAttributes.
        /// </summary>
        public virtual raldelio.system.tracking.TaskLog CustomCheck()
        {
            // The base check always returns an empty log. Subclasses override it to report
            // problems.
            return new raldelio.system.tracking.TaskLog();
        }
    }
}
