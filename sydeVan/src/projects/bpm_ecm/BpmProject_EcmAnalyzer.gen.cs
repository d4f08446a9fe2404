/*
 * Brings a BPM ECM project's stored definition back into a consistent shape. Repair checks the
 * project id, name and registration modes, then runs a fixed series of passes over library
 * references, schemas, master data, information kind names, entities, roles, connections, actions
 * and action profiles. Every pass reads and rewrites the object held in Project. Business task
 * repair also needs BusinessUniverse, and hands DataContext and ScriptInterpreter on to the
 * runtime task it builds, so these properties should be set before Repair is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using raldelio.business.entities;
using raldelio.business.tasks;
using raldelio.data.configuration;
using raldelio.data.connections;
using raldelio.data.context;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.schema;
using raldelio.data.strings;
using raldelio.system.script;
using raldelio.system.tracking;

using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibBpm_blb.classes.tasks.runtime;

using cor_runtime_wdl.business.roles;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data.configuration;

using sydeVan.projects.extensions;

namespace sydeVan.projects.bpm_ecm
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain use this
    /// analyzer by reference rather than by copy.
    /// </summary>
    [Serializable]
    public class BpmProject_EcmAnalyzer : MarshalByRefObject
    {
        /*Properties*/
        public BpmProject_Ecm Project { get; set; }
        /// <summary>
        /// When BusinessUniverse is null, RepairBusinessTask creates no runtime task and
        /// RepairObjectAttribute changes nothing, so task inputs and outputs keep their current
        /// form.
        /// </summary>
        public RuntimeBusinessUniverse BusinessUniverse { get; set; }
        /// <summary>
        /// DataContext and ScriptInterpreter are only passed on: to the runtime task built in
        /// RepairBusinessTask and to the configuration loader in RepairObjectAttribute.
        /// </summary>
        public DataContext DataContext { get; set; }
        public ScriptInterpreter ScriptInterpreter { get; set; }
        /*Constructors*/
        public BpmProject_EcmAnalyzer() { }
        /*Methods*/
        public override Object InitializeLifetimeService()
        {
            // A null lease makes the remoting object live as long as its application domain
            // instead of expiring after the default lease time.
            return null;
        }
        /// <summary>
        /// Runs every repair step in order, and does nothing when Project is null. The optional
        /// flag reaches only the action passes, where it makes object attributes of business tasks
        /// load their configured reference objects.
        /// </summary>
        public void Repair(string aProjectLibraryFolderPath, bool aIsReferenceObjectLoaded = false)
        {
            if (Project != null)
            {
                // A missing or empty id gets a fresh one from BaseObject.NewGuid.
                if (string.IsNullOrEmpty(Project.Id))
                {
                    Project.Id = BaseObject.NewGuid();
                }
                if (!StringHelper.CheckNameFormat(Project.Name, 10))
                {
                    string lProjectName = Project.Name;
                    // Only the first ten characters are scanned, in two-character steps. For a
                    // 14-character name the prefix is 10 long, so while nothing is replaced i
                    // takes 0, 2, 4 and 6, and each pair that fails the two-character check is
                    // replaced.
                    if (lProjectName.Length > 10)
                    {
                        lProjectName = lProjectName.Substring(0, 10);
                    }
                    for (int i = 0; (i < (Math.Min(lProjectName.Length, Project.Name.Length) - 2)); i = (i + 2))
                    {
                        if (!StringHelper.CheckNameFormat(Project.Name.Substring(i, 2), 2))
                        {
                            // Replace swaps every occurrence of the two-character pair in the
                            // whole name for one underscore, so the name shrinks while the loop
                            // keeps indexing it. The loop limit therefore also follows the current
                            // name.
                            Project.Name = Project.Name.Replace(Project.Name.Substring(i, 2), "_");
                        }
                    }
                }
                // Null entries are dropped, then "registered" and "unregistered" are added when no
                // entry matches them ignoring case. For example, the list "Registered", null
                // becomes "Registered", "unregistered".
                List<string> lRegistrationModes = Project.RegistrationModes;
                lRegistrationModes.RemoveAll(_ => { return _ == null; });
                if (!lRegistrationModes.Any(_ => { return _.ToLower() == "registered"; }))
                {
                    lRegistrationModes.Add("registered");
                }
                if (!lRegistrationModes.Any(_ => { return _.ToLower() == "unregistered"; }))
                {
                    lRegistrationModes.Add("unregistered");
                }
                Project.RegistrationModes = lRegistrationModes;
                // RepairActions runs before RepairActionProfiles because it adds a statement for
                // each action with a profile. The profile pass then fills each such statement with
                // a default profile in the same call.
                RepairBusinessLibraryReferences(aProjectLibraryFolderPath);
                RepairSchemas();
                RepairMasterData();
                RepairInformationKindNames();
                RepairBusinessEntities();
                RepairBusinessRoles();
                RepairConnections();
                RepairMetaSchema();
                RepairDocumentLibrary();
                RepairActions(aIsReferenceObjectLoaded);
                RepairActionProfiles(aIsReferenceObjectLoaded);
            }
        }
        /// <summary>
        /// Rebuilds the reference list. A reference is kept only when its file name is set, the
        /// file exists in the given folder, and no earlier kept reference has the same file name
        /// ignoring case. With a null or empty folder path the list is left untouched.
        /// </summary>
        public void RepairBusinessLibraryReferences(string aProjectLibraryFolderPath)
        {
            if ((Project == null) || (string.IsNullOrEmpty(aProjectLibraryFolderPath)))
            {
                return;
            }
            // File names are appended directly to this path, so it first goes through
            // GetEndedString with a backslash.
            aProjectLibraryFolderPath =
                StringHelper.GetEndedString(aProjectLibraryFolderPath, "\\");
            // A null list is replaced by an empty one so the loop below can run over it.
            if (Project.BusinessLibraryReferences == null)
            {
                Project.BusinessLibraryReferences = new List<ExtensionReference>();
            }
            List<ExtensionReference> lBusinessLibraryReferences =
                new List<ExtensionReference>();
            foreach (ExtensionReference iBusinessLibraryReference in
                Project.BusinessLibraryReferences)
            {
                if (iBusinessLibraryReference.FileName != null)
                {
                    // Both operands of the non-short-circuit & are evaluated. If a.dll and A.DLL
                    // both exist, only the one listed first is kept, and a missing file is dropped
                    // whether or not it is a duplicate.
                    if (File.Exists(aProjectLibraryFolderPath + iBusinessLibraryReference.FileName) &
                        (!lBusinessLibraryReferences.Any(
                            _ =>
                            {
                                return _.FileName != null ? (_.FileName.ToLower() == iBusinessLibraryReference.FileName.ToLower()) : false;
                            })))
                    {
                        lBusinessLibraryReferences.Add(iBusinessLibraryReference);
                    }
                }
            }
            Project.BusinessLibraryReferences = lBusinessLibraryReferences;
        }
        public void RepairSchemas()
        {
            if (Project != null)
            {
                foreach (BaseDataSchema iDataSchema in
                     Project.DataSchemas)
                {
                    RepairSchema(iDataSchema);
                }
            }
        }
        /// <summary>
        /// Only a document schema triggers work. Every schema in the project is then repaired, and
        /// each operation rule set is updated against that document schema; other schema kinds are
        /// passed over.
        /// </summary>
        public void RepairSchema(BaseDataSchema aDataSchema)
        {
            DocumentSchema lDocumentSchema = (aDataSchema as DocumentSchema);
            if (lDocumentSchema != null)
            {
                foreach (BaseDataSchema iSchema in Project.DataSchemas)
                {
                    iSchema.Repair();
                    if (iSchema is OperationRuleSet)
                    {
                        (iSchema as OperationRuleSet).UpdateSchema(lDocumentSchema);
                    }
                }
            }
        }
        public void RepairMasterData()
        {
            if (Project != null)
            {
                // Each master data attribute is rewritten to hold a repository file; see
                // RepairMasterDataElement.
                foreach (ObjectAttribute iMasterDataElement in Project.MasterDataDetail.Attributes)
                {
                    RepairMasterDataElement(iMasterDataElement);
                }
            }
        }
        /// <summary>
        /// Forces the attribute to an object value carried as a repository file, points its
        /// relative path at the project's current folder, and marks configuration as not possible.
        /// A null attribute is ignored.
        /// </summary>
        public void RepairMasterDataElement(ObjectAttribute aObjectAttribute)
        {
            if (aObjectAttribute != null)
            {
                if (aObjectAttribute.ValueType != ObjectAttributeValueType.Object)
                {
                    aObjectAttribute.ValueType = ObjectAttributeValueType.Object;
                }
                // A new file value replaces the current one when the carrier kind differs or the
                // value is not a repository file. The new value has the single object kind and
                // FileLocal as its only connection kind. An existing repository file is kept, so
                // its other settings survive.
                if (aObjectAttribute.InformationCarrierKind !=
                        InformationCarrier.InformationCarrierKind.RepositoryFile
                    || !(aObjectAttribute.GetValue() is RepositoryFile))
                {
                    aObjectAttribute.InformationCarrierKind =
                        InformationCarrier.InformationCarrierKind.RepositoryFile;
                    aObjectAttribute.SetValue(
                        new RepositoryFile()
                        {
                            AvailableConnectionKindUniqueNames = new List<string>() { "FileLocal" },
                            AvailableObjectKinds
                                = new List<InformationCarrier.InformationCarrierObjectKind>() 
                        { InformationCarrier.InformationCarrierObjectKind.Single},
                            ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single,
                        });
                }
                // The block above has set a new file when the value held none, so the cast holds.
                RepositoryFile lRepositoryFile = (RepositoryFile)aObjectAttribute.GetValue();
                // The relative path is set on every repair, even for an existing file, and the
                // file is then stored back with SetValue.
                lRepositoryFile.RelativePath = Project.CurrentFolderPath;
                lRepositoryFile.Path = lRepositoryFile.Path;
                aObjectAttribute.SetValue(lRepositoryFile);
                if (aObjectAttribute.ConfigurationRequirementLevel != InformationRequirementLevel.NotPossible)
                {
                    aObjectAttribute.ConfigurationRequirementLevel = InformationRequirementLevel.NotPossible;
                }
                // A missing configuration gets a default with design-level schema and settings
                // specification and settings marked not possible. An existing configuration is
                // kept unchanged.
                if (aObjectAttribute.Configuration == null)
                {
                    aObjectAttribute.Configuration = new InformationConfigurationStatement()
                    {
                        SchemaSpecificationLevels = new List<InformationSpecificationLevel> { InformationSpecificationLevel.Design },
                        SettingsRequirementLevel = InformationRequirementLevel.NotPossible,
                        SettingsSpecificationLevels = new List<InformationSpecificationLevel> { InformationSpecificationLevel.Design }
                    };
                }
            }
        }
        public void RepairBusinessEntities()
        {
            if (Project != null)
            {
                foreach (BusinessEntity iBusinessEntity in
                     Project.BusinessEntities)
                {
                    RepairBusinessEntity(iBusinessEntity);
                }
            }
        }
        public void RepairInformationKindNames()
        {
            if (Project != null)
            {
                // Exact duplicates are dropped using the default string comparison, so names that
                // differ only in case both stay.
                Project.InformationKindUniqueNames =
                     Project.InformationKindUniqueNames.Distinct().ToList();
            }
        }
        public void RepairBusinessEntity(BusinessEntity aBusinessEntity)
        {

        }
        /// <summary>
        /// After this pass the default flag is set on each role named "default" in any case and
        /// cleared on all others.
        /// </summary>
        public void RepairBusinessRoles()
        {
            // Roles named "*" are removed, ignoring case.
            Project.BusinessRoles.RemoveAll(_ =>
                {
                    return _.Name != null ? (_.Name.ToLower() == "*") : false;
                });
            // The default flag follows the name below, so a role named "Default" is added when
            // there is none.
            if (!Project.BusinessRoles.Any(_ => { return _.Name != null && _.Name.ToLower() == "default"; }))
            {
                // Its title carries the "*" entry and the "en" entry.
                Project.AddBusinessRole(
                    new BusinessRole()
                    {
                        Name = "Default",
                        IsDefault = true,
                        Title = new GlobalObjectAttribute()
                        {
                            Values = new List<GlobalObjectAttributeValue>
                            {   new GlobalObjectAttributeValue("*", "Default"),
                                new GlobalObjectAttributeValue("en", "Default")}
                        }
                    });
            }
            if (Project != null)
            {
                foreach (BusinessRole iBusinessRole in
                     Project.BusinessRoles)
                {
                    // The default flag is rebuilt from the name alone, so a role flagged default
                    // under another name loses the flag to the "Default" role.
                    iBusinessRole.IsDefault = iBusinessRole.Name != null && iBusinessRole.Name.ToLower() == "default";
                    RepairBusinessRole(iBusinessRole);
                }
            }
        }
        public void RepairBusinessRole(BusinessRole aBusinessRole)
        {
        }
        public void RepairConnections()
        {
            if (Project != null)
            {
                foreach (ConnectionConfiguration iConnectionConfiguration in
                    Project.ConnectionConfigurations)
                {
                }
            }
        }
        public void RepairDocumentLibrary()
        {
        }
        public void RepairMetaSchema()
        {
        }
        /// <summary>
        /// Each action goes through RepairAction, and the flag is passed on unchanged.
        /// </summary>
        public void RepairActions(bool aIsReferenceObjectLoaded = false)
        {
            foreach (BpmAction iAction in
                Project.Actions)
            {
                RepairAction(iAction, aIsReferenceObjectLoaded);
            }
        }
        /// <summary>
        /// For an action with a profile, a business task profile gets its task repaired, and the
        /// user project, when present, gets a profile statement for the action id if it has none
        /// yet. Actions without a profile are left as they are.
        /// </summary>
        public void RepairAction(BpmAction aBpmAction, bool aIsReferenceObjectLoaded = false)
        {
            if (aBpmAction != null)
            {
                if (aBpmAction.ActionProfile != null)
                {
                    switch (aBpmAction.ActionProfile.Kind)
                    {
                        case BpmActionProfile.ProfileKind.BusinessTask:
                            // The runtime task returned here is not kept; only the repairs written
                            // back into the stored task remain.
                            RepairBusinessTask(
                                aBpmAction.ActionProfile.BusinessTask, aIsReferenceObjectLoaded);
                            break;
                    }
                    if (Project.UserProject != null)
                    {
                        BpmActionProfileStatement lActionProfileStatement =
                            Project.UserProject.GetActionProfileStatementWithActionId(aBpmAction.Id);
                        if (lActionProfileStatement == null)
                        {
                            lActionProfileStatement = new BpmActionProfileStatement(aBpmAction.Id);
                            Project.UserProject.AddActionProfileStatement(lActionProfileStatement);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reconciles the user project's profile statements with the project's actions. The flag is
        /// not used here.
        /// </summary>
        public void RepairActionProfiles(bool aIsReferenceObjectLoaded = false)
        {
            if (Project.UserProject != null)
            {
                // Statements with a null action id, or whose action no longer exists, are removed.
                Project.UserProject.ActionProfileStatements.RemoveAll(
                    _ =>
                    {
                        return _.ActionId != null
                            ? (!Project.Actions.Any(
                                iAction =>
                                {
                                    // Ids are compared ignoring case, and an action with a null id
                                    // never matches.
                                    return iAction.Id != null ? (iAction.Id.ToLower() == _.ActionId.ToLower()) : false;
                                }))
                            : true;
                    });
                foreach (BpmActionProfileStatement iActionProfileStatement in
                    Project.UserProject.ActionProfileStatements)
                {
                    BpmAction lAction = Project.GetActionWithId(iActionProfileStatement.ActionId);
                    // After the cleanup above, statements whose action lacks an id or a profile
                    // are left untouched.
                    if ((lAction != null) && (lAction.Id != null) && (lAction.ActionProfile != null))
                    {
                        // Profiles of a different kind than the action's own profile are removed.
                        // For a business task action, for example, every profile that is not a
                        // business task goes.
                        iActionProfileStatement.Profiles.RemoveAll(
                            _ =>
                            {
                                return _.Kind != lAction.ActionProfile.Kind;
                            });
                        // An emptied statement gets a default profile cloned from the action's,
                        // with its name and title generated by the statement. From here on
                        // Profiles holds at least one entry, so index 0 below always exists.
                        if (iActionProfileStatement.Profiles.Count == 0)
                        {
                            BpmActionProfile lActionProfile = lAction.ActionProfile.Clone();
                            lActionProfile.Name = iActionProfileStatement.GenerateActionProfileName();
                            lActionProfile.Title = iActionProfileStatement.GenerateActionProfileTitle();
                            lActionProfile.IsDefault = true;
                            iActionProfileStatement.AddProfile(lActionProfile);
                        }
                        // Exactly one default profile is left. If none is flagged, the first
                        // becomes the default; if more than one is, all flags are cleared and the
                        // first is flagged. With flags false, true, true the result is true,
                        // false, false, while a single existing default stays where it is.
                        if (iActionProfileStatement.Profiles.Count(_ => { return _.IsDefault == true; }) == 0)
                        {
                            iActionProfileStatement.Profiles[0].IsDefault = true;
                        }
                        else
                        {
                            if (iActionProfileStatement.Profiles.Count(_ => { return _.IsDefault == true; }) > 1)
                            {
                                foreach (BpmActionProfile iActionProfile in
                                    iActionProfileStatement.Profiles)
                                {
                                    iActionProfile.IsDefault = false;
                                }
                                iActionProfileStatement.Profiles[0].IsDefault = true;
                            }
                        }
                        // For business task actions every profile takes clones of the action's
                        // title and description, or null where the action has none.
                        if (lAction.ActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                        {
                            foreach (BpmActionProfile iActionProfile in
                                iActionProfileStatement.Profiles)
                            {
                                iActionProfile.Title =
                                    lAction != null ? (lAction.Title != null ? lAction.Title.Clone() : null) : null;
                                iActionProfile.Description =
                                    lAction != null ? (lAction.Description != null ? lAction.Description.Clone() : null) : null;
                                // An existing profile task is repaired against the action's task.
                                // A profile without a task gets a clone of the action's task, and
                                // stays without one if that task is null too.
                                if (iActionProfile.BusinessTask != null)
                                {
                                    iActionProfile.BusinessTask.Repair(lAction.ActionProfile.BusinessTask);
                                }
                                else if (lAction.ActionProfile.BusinessTask != null)
                                {
                                    iActionProfile.BusinessTask = lAction.ActionProfile.BusinessTask.Clone();
                                }
                            }
                        }
                    }
                }
            }
        }
        public void RepairActionProfile(BpmActionProfile aActionProfile, bool aIsReferenceObjectLoaded = false)
        {
            if (aActionProfile != null)
            {
                if (aActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                {
                    RepairBusinessTask(aActionProfile.BusinessTask, aIsReferenceObjectLoaded);
                }
            }
        }
        /// <summary>
        /// Builds a runtime task from the business universe by the stored task's unique name,
        /// repairs it, and writes the result back into the stored task. It returns null and changes
        /// nothing when the task or BusinessUniverse is null or no instance is created.
        /// </summary>
        public RuntimeBusinessTask RepairBusinessTask(
            BusinessTask aBusinessTask, bool aIsReferenceObjectLoaded = false)
        {
            RuntimeBusinessTask lTask = null;
            if ((aBusinessTask != null) && (BusinessUniverse != null))
            {
                lTask = (RuntimeBusinessTask)BusinessUniverse.CreateBusinessObjectInstance(
                    BasicBusinessEntity.Task, aBusinessTask.UniqueName);
            }
            if (lTask != null)
            {
                // Inputs and outputs are repaired first so the runtime task is fed the repaired
                // attributes.
                foreach (ObjectAttribute iInput in aBusinessTask.Inputs)
                {
                    RepairObjectAttribute(iInput, aIsReferenceObjectLoaded);
                }
                foreach (ObjectAttribute iOutput in aBusinessTask.Outputs)
                {
                    RepairObjectAttribute(iOutput, aIsReferenceObjectLoaded);
                }
                // The universe, data context and script interpreter are attached before the
                // runtime task's own Repair runs.
                lTask.SetBusinessUniverse(BusinessUniverse);
                lTask.SetDataContext(DataContext);
                lTask.SetExecutionScriptInterpreter(ScriptInterpreter);
                lTask.UpdateInputs(aBusinessTask.Inputs);
                lTask.UpdateNonValueOutputs(aBusinessTask.Outputs);
                lTask.Repair();
                // The exchange runs both ways. The stored task is repaired from the runtime task,
                // then takes its inputs and non-value outputs.
                aBusinessTask.Repair(lTask);
                aBusinessTask.UpdateInputs(lTask.Inputs);
                aBusinessTask.UpdateNonValueOutputs(lTask.Outputs);
            }
            return lTask;
        }
        /// <summary>
        /// Does nothing without BusinessUniverse. For object-valued attributes it resets a
        /// repository file's relative path to the project's current folder, switches an XmlString
        /// settings reference to DynamicDataContext, and loads the configured objects when the flag
        /// is set.
        /// </summary>
        public void RepairObjectAttribute(
            ObjectAttribute aObjectAttribute, bool aIsReferenceObjectLoaded = false)
        {
            if (aObjectAttribute != null)
            {
                if (BusinessUniverse != null)
                {
                    aObjectAttribute.Repair(null, null);
                    if (aObjectAttribute.ValueType == ObjectAttributeValueType.Object)
                    {
                        if (aObjectAttribute.InformationCarrierKind ==
                            InformationCarrier.InformationCarrierKind.RepositoryFile)
                        {
                            // A null value is skipped, so only an existing file gets its relative
                            // path reset.
                            RepositoryFile lValue = (RepositoryFile)aObjectAttribute.GetValue();
                            if (lValue != null)
                            {
                                lValue.RelativePath = Project.CurrentFolderPath;
                                aObjectAttribute.SetValue(lValue);
                            }
                        }
                        if ((aObjectAttribute.Configuration != null) &&
                            (aObjectAttribute.Configuration.SettingsDefinitionReference != null))
                        {
                            if (aObjectAttribute.Configuration.SettingsDefinitionReference.SourceKind ==
                                 InformationReferenceSourceKind.XmlString)
                            {
                                aObjectAttribute.Configuration.SettingsDefinitionReference.SourceKind =
                                    InformationReferenceSourceKind.DynamicDataContext;
                            }
                        }
                        if (aIsReferenceObjectLoaded)
                        {
                            if (aObjectAttribute.Configuration != null)
                            {
                                // A new TaskLog is made for each call and not read afterwards, so
                                // any entries the loader writes there do not reach the caller.
                                InformationConfigurationLoader.LoadObjects(
                                    new TaskLog(),
                                    aObjectAttribute.Configuration, BusinessUniverse, DataContext, ScriptInterpreter);
                            }
                        }
                    }
                }
            }
        }
    }
}
