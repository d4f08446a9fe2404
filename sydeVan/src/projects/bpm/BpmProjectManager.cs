/*
 * Keeps one current BPM project and the runtime built around it, and manages the folder tree that
 * projects and module extensions live in. A project comes in through Create, which starts it in
 * the unsaved folder from a module extension project, or through LoadFile, which turns a .mlx
 * sample, .mls solution or .mlp project file into a project file path. Both hand the project to
 * Initialize, which builds the application domain, business universe, data context and script
 * interpreter that later calls and the analyzer share. SaveMLS writes the project and an INI
 * solution file, while BuildModule and InstallModule zip a project into a module package and
 * unpack one under the extension and project roots. SetFolders, and UpdateBusinessModules, which
 * fills the reference list that module lookups search, must run before a project that uses a
 * module is created or loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using raldelio.data;
using raldelio.data.context;
using raldelio.data.@global;
using raldelio.data.objects;
using raldelio.data.configuration;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.schema;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data.context;
using raldelio.business.entities;
using raldelio.data.information;
using raldelio.system;
using raldelio.system.script;
using raldelio.system.tracking;
using sydeVan.projects.bpm_ecm;
using raldelio.data.strings;
using pbl_bizLibEcm_blb.classes.documents;
using sydeVan.projects.extensions;
using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibEcm_blb.classes.documents.files;
using pbl_bizLibEcm_blb.classes.zip;
using raldelio.system.assembly;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using selneRia.classes.limitations;

namespace sydeVan.projects.bpm
{
    /// <summary>
    /// Each Initialize call with a project replaces the domain, universe, data context, interpreter
    /// and library folder fields together, so they always describe the last project passed to
    /// Initialize, not necessarily CurrentProject if that property was set directly.
    /// </summary>
    public class BpmProjectManager
    {
        #region Variables & Properties ----------------------------------------

		/// <summary>
		/// Initialize reads this: Multiple allocates a pool domain keyed by the project id, but
		/// only when a pool was given to the constructor; CurrentDomain, or a null pool, loads
		/// everything into the running domain.
		/// </summary>
		public enum DomainLoadingMode
		{
			CurrentDomain = 0,
			Multiple = 1
		}

        /// <summary>
        /// LoadFile records which kind of file it was given. Sample makes the loaded project take
        /// the fresh unpackaging id, and Solution makes the file become CurrentMLSFilePath after a
        /// successful load. None stays when the extension matches none of the three.
        /// </summary>
        public enum FileElementKind
        {
            None = 0,
            Sample = 1,
            Solution = 2,
            Project = 3,
            Package = 4
        }

        /// <summary>
        /// Given to the constructor and may be null, in which case every project runs in the
        /// current domain.
        /// </summary>
        private AppDomainPool mAppDomainPool;
        /// <summary>
        /// Null until Initialize first runs with a project.
        /// </summary>
        private AppDomain mAppDomain;

        private RuntimeBusinessUniverse mBusinessUniverse;
        private DataContext mDataContext;
        private ScriptInterpreter mScriptInterpreter;

        /// <summary>
        /// Kept as "" instead of null, so CurrentUserProfileFilePath can test it with IsNullOrEmpty
        /// and append the project id directly.
        /// </summary>
        private string mUserProfileFolderPath = "";
        /// <summary>
        /// Cleared by Create, set by SaveMLS and by a successful LoadFile of a .mls file; SaveMLS
        /// falls back to it when called without a path.
        /// </summary>
        private string mCurrentMLSFilePath = "";

        /// <summary>
        /// The root folders are used as plain string prefixes (for example root + "unsaved\\"), so
        /// callers pass them with a trailing backslash.
        /// </summary>
        private string mProjectRootFolder;
        private string mExtensionRootFolder;
        /// <summary>
        /// Set by Initialize to the project folder plus "lib\\"; null before the first Initialize.
        /// </summary>
        private string mProjectLibraryFolder;

        private BpmProject_EcmAnalyzer mAnalyzer;

        /// <summary>
        /// Set to true by Create and by a successful LoadFile; no method here sets it back to
        /// false.
        /// </summary>
        private bool mIsProjectStartedUp;
        /// <summary>
        /// Replaced as a whole by UpdateBusinessModules and searched by
        /// GetBusinessExtensionReference when a module project is needed.
        /// </summary>
        private List<ExtensionReference> mBusinessExtensionReferences = new List<ExtensionReference>();

        private BpmProject_Ecm mCurrentProject;
        private string mBasePath_exe = "";

        /// <summary>
        /// Passed to BpmProject_Ecm.Load when a module project is opened and to Export when a
        /// module is built.
        /// </summary>
        private string mPrivateKey;

		private DomainLoadingMode mDomainLoadingMode = DomainLoadingMode.Multiple;
        #endregion

        #region Constructor & Destructor --------------------------------------

        /// <summary>
        /// The program's base directory is captured once here; Initialize uses it as the
        /// ApplicationBase of pooled domains and to find the program's own library folder.
        /// </summary>
        public BpmProjectManager(AppDomainPool aAppDomainPool, string aPrivateKey = null, DomainLoadingMode aDomainLoadingMode = DomainLoadingMode.Multiple)
        {
            mAppDomainPool = aAppDomainPool;
            PrivateKey = aPrivateKey;
            Analyzer = new BpmProject_EcmAnalyzer();
            mBasePath_exe = AppDomain.CurrentDomain.BaseDirectory;
	        mDomainLoadingMode = aDomainLoadingMode;
        }

        #endregion

        #region Public --------------------------------------------------------

        /// <summary>
        /// Returns null until Initialize has run with a project.
        /// </summary>
        public AppDomain GetAppDomain()
        {
            return mAppDomain;
        }

        public string GetUnsavedProjectFolder()
        {
            return ProjectRootFolder + "unsaved\\";
        }

        /// <summary>
        /// Returns the folder of the current project file with a trailing backslash, e.g.
        /// "root\p1\p1.mlp" gives "root\p1\"; with no current project it returns the root, so every
        /// Get*Folder method below then points under the root.
        /// </summary>
        public string GetProjectFolder()
        {
            if (CurrentProject == null) return ProjectRootFolder;

            return Path.GetDirectoryName(CurrentProject.FilePath) + "\\";
        }

        public string GetProjectTemporaryFolder()
        {
            return GetProjectFolder() + "temp\\";
        }

        public string GetProjectLogsFolder()
        {
            return GetProjectFolder() + "logs\\";
        }

        /// <summary>
        /// True only when the logs folder exists and holds at least one .log file directly in it;
        /// subfolders are not searched, and the loop always returns on its first pass.
        /// </summary>
        public bool HasProjectLog()
        {
            var lProjectLogsFolder = GetProjectLogsFolder();
            while (true)
            {
                if (Directory.Exists(lProjectLogsFolder))
                {
                    return Directory.GetFiles(lProjectLogsFolder, "*.log").Length > 0;
                }
                return false;
            }
        }

        public string GetProjectFilesFolder()
        {
            return GetProjectFolder() + "files\\";
        }

        public string GetProjectSettingsFolder()
        {
            return GetProjectFolder() + "settings\\";
        }

        public string GetProjectResourcesFolder()
        {
            return GetProjectFolder() + "ress\\";
        }

        /// <summary>
        /// Unlike its neighbours this is not derived on each call: it holds the value from the last
        /// Initialize and stays null before it.
        /// </summary>
        public string GetProjectLibraryFolder()
        {
            return mProjectLibraryFolder;
        }

        /// <summary>
        /// A case-insensitive substring test, so projects made by Create or unpacked from a .mlx
        /// sample count as unsaved until SaveMLS writes them to root\&lt;id&gt;\; with no project
        /// or no file path it returns false.
        /// </summary>
        public bool IsCurrentProjectUnsaved()
        {
            if (CurrentProject == null || CurrentProject.FilePath == null) return false;

            return CurrentProject.FilePath.ToLower().Contains(GetUnsavedProjectFolder().ToLower());
        }

        /// <summary>
        /// Every path this class builds starts from these two folders, so this must be called
        /// before creating, loading, saving, building or installing.
        /// </summary>
        public void SetFolders(string aProjectRootFolder, string aExtensionRootFolder)
        {
            ProjectRootFolder = aProjectRootFolder;
            ExtensionRootFolder = aExtensionRootFolder;
        }

        /// <summary>
        /// One profile file per project id: with folder "prof\" and id "p1" it is "prof\p1.pup"; it
        /// is "" when either the folder or the project is missing.
        /// </summary>
        public string CurrentUserProfileFilePath
        {
            get
            {
                if (String.IsNullOrEmpty(UserProfileFolderPath) || CurrentProject == null) return "";
                return UserProfileFolderPath + CurrentProject.Id + ".pup";
            }
        }

        public string UserProfileFolderPath
        {
            get { return mUserProfileFolderPath; }
            set
            {
                if (value == null)
                {
                    mUserProfileFolderPath = "";
                    return;
                }
                mUserProfileFolderPath = value.GetEndedString("\\");
            }
        }

        public string ProjectRootFolder
        {
            get { return mProjectRootFolder; }
            set { mProjectRootFolder = value; }
        }

        public string ExtensionRootFolder
        {
            get { return mExtensionRootFolder; }
            set { mExtensionRootFolder = value; }
        }

        public BpmProject_EcmAnalyzer Analyzer
        {
            get { return mAnalyzer; }
            set { mAnalyzer = value; }
        }

        public bool IsProjectStartedUp
        {
            get { return mIsProjectStartedUp; }
            set { mIsProjectStartedUp = value; }
        }

        public RuntimeBusinessUniverse BusinessUniverse
        {
            get { return mBusinessUniverse; }
            set { mBusinessUniverse = value; }
        }

        public DataContext DataContext
        {
            get { return mDataContext; }
            set { mDataContext = value; }
        }

        public ScriptInterpreter ScriptInterpreter
        {
            get { return mScriptInterpreter; }
            set { mScriptInterpreter = value; }
        }
        public BpmProject_Ecm CurrentProject
        {
            get { return mCurrentProject; }
            set { mCurrentProject = value; }
        }

        /// <summary>
        /// Read-only from outside; only Create, SaveMLS and LoadFile change the backing field.
        /// </summary>
        public String CurrentMLSFilePath
        {
            get { return mCurrentMLSFilePath; }
        }
        public string PrivateKey
        {
            get { return mPrivateKey; }
            set { mPrivateKey = value; }
        }
        public List<ExtensionReference> BusinessExtensionReferences
        {
            get { return mBusinessExtensionReferences; }
            set { mBusinessExtensionReferences = value; }
        }

        /// <summary>
        /// Starts a new project in the unsaved folder, fills it from the named module extension
        /// project, runs Initialize on it, then saves it with a fresh user profile and marks the
        /// manager as started up. Module lookup problems are only logged in the returned TaskLog;
        /// the project is still created without the module content.
        /// </summary>
        public TaskLog Create( string aName, GlobalObjectAttribute aTitle, GlobalObjectAttribute aDescription, string aModuleExtensionId)
        {
            var lLog = new TaskLog();
            var lNewProject = BpmProject_Ecm.Create( aName, aTitle, aDescription, GetUnsavedProjectFolder());

            lNewProject.ModuleExtensionId = aModuleExtensionId;
            // Clears the solution path so the new project is not tied to the solution file of the
            // project loaded before it.
            mCurrentMLSFilePath = "";

            var lNewModuleProject = ModuleExtensionProject(lNewProject.ModuleExtensionId, lLog);

            if (lNewModuleProject != null )
            {
                // Schema and document library are taken from the module project before MergeModule
                // runs.
                lNewProject.MetaSchema = lNewModuleProject.MetaSchema;
                lNewProject.DocumentLibrary = lNewModuleProject.DocumentLibrary;

                lNewProject.MergeModule(lNewModuleProject);

                //COpy parametres enregistres dans le projet de la square
	            if( lNewModuleProject.FilePath != null )
	             {
                    var lProductFolderPath = lNewProject.CurrentFolderPath;
	                var lRepositoryManager = new RepositoryConnectionManager_FileLocal( null );
                    var lModuleProductFolderPath = lNewModuleProject.CurrentFolderPath;
                    var lFolderSubPaths = new List<string> { "settings", "ress", "files", "data", "lib" };

                    foreach (var lFolderSubPath in lFolderSubPaths)
                    {
                        var lReplicatedFilePath = lModuleProductFolderPath + lFolderSubPath;
                        foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lReplicatedFilePath, "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                        {
                            lRepositoryManager.Pull( lRepositoryElement.FullName, lProductFolderPath + lRepositoryElement.FullName.Substring( lModuleProductFolderPath.Length ), true );
                        }
                    }
                }
            }

            // Initialize sets CurrentProject, so CurrentUserProfileFilePath on the next lines
            // already uses the new project's id.
            lLog.AddTaskResults( Initialize(lNewProject) );
            lNewProject.UserProject = new UserBpmProject();
            lNewProject.UserProject.Save(CurrentUserProfileFilePath);

            if (lNewProject != null)
            {
                // Repair runs only after Initialize, which gave the analyzer the new project,
                // universe, data context and interpreter.
                if (Analyzer != null) Analyzer.Repair(GetProjectLibraryFolder(), true);
                lNewProject.Save(null, true);
                lNewProject.LastSaveDate = DateTime.Now;
	            mIsProjectStartedUp = true;
            }

            return lLog;
        }

        /// <summary>
        /// Rebuilds the domain, universe, data context and interpreter for the same project; with
        /// no current project it returns an empty log.
        /// </summary>
        public TaskLog ReLoad()
        {
            return Initialize( CurrentProject );
        }

        /// <summary>
        /// Makes aProject the current project: takes its application domain (the current one, or
        /// the pool's domain named after the project), loads the business libraries of its lib
        /// folder and this program's own words (lib\alvarel_bpm beside the program) into a new
        /// universe, and builds the data context (holding the project as "CurrentProject") and
        /// the script interpreter that the analyzer repairs with.
        /// </summary>
        public TaskLog Initialize(BpmProject_Ecm aProject)
        {
            var lLog = new TaskLog();
            // Set before the null check, so a null argument leaves CurrentProject null while the
            // domain, universe and context fields keep their previous values.
            CurrentProject = aProject;
            if (CurrentProject == null) return lLog;

            // GetProjectFolder now reads the new CurrentProject, so the library folder is that
            // project's own lib subfolder.
            mProjectLibraryFolder = GetProjectFolder() + "lib\\";
            // The pool domain's private bin path is the project's lib folder, so assemblies placed
            // there can be resolved inside that domain.
            mAppDomain = mDomainLoadingMode == DomainLoadingMode.Multiple && mAppDomainPool != null
                ? mAppDomainPool.Allocate(new AppDomainSetup { ApplicationBase = mBasePath_exe, PrivateBinPath = mProjectLibraryFolder }, CurrentProject.Id, CurrentProject.Id)
                : AppDomain.CurrentDomain;

            mBusinessUniverse = new RuntimeBusinessUniverse(mAppDomain);
            // The project's libraries are loaded first; the program's own library is added after
            // them, and load problems are collected in the returned log.
            lLog.AddTaskResults(mBusinessUniverse.LoadBusinessLibraries(mProjectLibraryFolder));
            mBusinessUniverse.AddLibrary(RuntimeBusinessUniverse.CreateBusinessLibrary(mAppDomain, Path.Combine(mBasePath_exe, "lib", "alvarel_bpm")));

            mDataContext = new RuntimeDataContext(mBusinessUniverse);
            mDataContext.AddDynamicElement("CurrentProject", BasicBusinessEntity.BpmProject, CurrentProject, InformationPersistenceLevel.Persistent);
            mScriptInterpreter = new ScriptInterpreter(mBusinessUniverse, mDataContext);

            // Without an analyzer the runtime is still built; only the repair steps of Create,
            // LoadFile and the Update methods are skipped.
            if (Analyzer != null)
            {
                Analyzer.Project = CurrentProject;
                Analyzer.BusinessUniverse = mBusinessUniverse;
                Analyzer.DataContext = mDataContext;
                Analyzer.ScriptInterpreter = mScriptInterpreter;
            }

            return lLog;
        }
        
        /// <summary>
        /// Mises a jour des configurations à partir d'objets demandes
        /// </summary>
        /// <param name="aObjectAttribute"></param>
        /// <param name="aActionProfile"></param>
        /// <param name="aDocumentSchema"></param>
        public void UpdateDocumentSchema(ObjectAttribute aObjectAttribute, BpmActionProfile aActionProfile, DocumentSchema aDocumentSchema)
        {
            if (aObjectAttribute == null) return;

            if (aObjectAttribute.Configuration == null) aObjectAttribute.Configuration = new InformationConfigurationStatement(); // pour les nouveaux attribut

            // The reference is set with the DkMScript source kind, but the next test reads the
            // kind back from the reference after the call.
            aObjectAttribute.Configuration.SetSchemaObject(aDocumentSchema, InformationReferenceSourceKind.DkMScript);

            // When the reference ends up as an embedded resource, only the schema itself is
            // repaired and the action profile is left untouched.
            if (aObjectAttribute.Configuration.SchemaDefinitionReference.SourceKind == InformationReferenceSourceKind.EmbedResource)
            {
                if (Analyzer != null) Analyzer.RepairSchema(aDocumentSchema);
                return;
            }
            
	        // Otherwise the action profile is repaired, which needs both a current project and a
	        // profile.
	        if (CurrentProject == null || aActionProfile == null ) return;
	        if (Analyzer != null) Analyzer.RepairActionProfile(aActionProfile, false);
        }

		/// <summary>
		/// Mise a jour des configurations à partir d'un objet demande de calcul
		/// </summary>
		/// <param name="aObjectAttribute"></param>
		/// <param name="aOperationRuleSet"></param>
        public void UpdateOperationRuleSet(ObjectAttribute aObjectAttribute, OperationRuleSet aOperationRuleSet)
 		{
            if (aObjectAttribute == null) return;

            if (aObjectAttribute.Configuration == null) aObjectAttribute.Configuration = new InformationConfigurationStatement(); // pour les nouveaux attribut

            // Unlike UpdateDocumentSchema, no analyzer repair follows this change.
            aObjectAttribute.Configuration.SetSchemaObject( aOperationRuleSet, InformationReferenceSourceKind.DkMScript );
        }

        /// <summary>
        /// Saves the current project to root\&lt;id&gt;\&lt;id&gt;.mlp and writes an INI solution
        /// file pointing at it, holding the project's root-relative path, its id and its module
        /// extension id. When the target solution file already names a different project and the
        /// current project had never been saved, that older project's folder is deleted after the
        /// save.
        /// </summary>
        public TaskLog SaveMLS(string aFilePath = null)
        {
            var lLog = new TaskLog();

            if (CurrentProject == null) return lLog;

            // A null argument keeps the previously recorded solution path.
            mCurrentMLSFilePath = aFilePath ?? CurrentMLSFilePath;

            string lOldName = null;
            if (File.Exists(aFilePath))
            {
                var lOldMLSFile = new IniFile(aFilePath);
                // The stored path is relative to the root (see the write below), so the root is
                // put back in front to compare it with the current project's path.
                lOldName = ProjectRootFolder + lOldMLSFile.Read("Projects", "FilePath" + 1);
                if (CurrentProject == null
                    || lOldName.ToLower() == CurrentProject.FilePath.ToLower())
                {
                    lOldName = null;
                }
            }

            // With id "p1" this is root\p1\p1.mlp, whatever folder the project was in before,
            // which moves an unsaved project out of the unsaved folder.
            var lFilePath = ProjectRootFolder + CurrentProject.Id + "\\" + CurrentProject.Id + ".mlp";

            if (!Directory.Exists(Path.GetDirectoryName(mCurrentMLSFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(mCurrentMLSFilePath));
            }

            var lMLSFile = new IniFile(CurrentMLSFilePath);
            try
            {
                // The whole path is lowercased and the root prefix removed, e.g. "Root\P1\P1.mlp"
                // with root "Root\" becomes "p1\p1.mlp"; LoadFile later puts ProjectRootFolder
                // back in front of it.
                var lNewFilePath = lFilePath.ToLower().Replace(ProjectRootFolder.ToLower(), "");
                lMLSFile.Write("Projects", "FilePath" + 1, lNewFilePath);

                lMLSFile.Write("Module", "ProjectId", CurrentProject.Id ?? "");
                lMLSFile.Write("Module", "ModuleExtensionId", CurrentProject.ModuleExtensionId ?? "");

                // Taken before Save so it reflects whether the project had been saved before this
                // call.
                var lIsSavingInNew = !CurrentProject.IsSaved();
                lLog.AddTaskResults(CurrentProject.Save(lFilePath, true));

                if ( !String.IsNullOrEmpty(CurrentUserProfileFilePath) && CurrentProject.UserProject != null)
                {
                    CurrentProject.UserProject.Save(CurrentUserProfileFilePath);
                }
                // Deletes the folder of the project the old solution file named, only when this
                // was the project's first save.
                if (lIsSavingInNew && lOldName != null )
                {
                    RepositoryConnectionManager_FileLocal.DeleteFolder(Path.GetDirectoryName(lOldName));
                }
            }
            catch (Exception e)
            {
                // Failures inside the try become an exception entry in the returned log instead of
                // being thrown; creating the solution folder above is outside the try.
                lLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "msq_base_wdl" );
            }

            return lLog;
        }

        /// <summary>
        /// Opens the module extension project whose reference id matches aBusinessExtensionId, from
        /// ExtensionRootFolder\&lt;ProjectId&gt;\&lt;ProjectId&gt;.mlp, using PrivateKey and the
        /// reference's Key. A null or empty id returns null without logging; an unknown id, a
        /// failed load or an expired module returns null and adds a VeryHigh error. A returned
        /// project is always locked.
        /// </summary>
        private BpmProject_Ecm ModuleExtensionProject( string aBusinessExtensionId, TaskLog aLoadTaskLog )
        {
            BpmProject_Ecm lBusinessProject = null;

            if (!string.IsNullOrEmpty(aBusinessExtensionId))
            {
                ExtensionReference lExtensionReference = GetBusinessExtensionReference(aBusinessExtensionId);

                if (lExtensionReference != null)
                {
                    string lFormatFilePath = ExtensionRootFolder + lExtensionReference.ProjectId + "\\" + lExtensionReference.ProjectId + ".mlp";
                    lBusinessProject = BpmProject_Ecm.Load( lFormatFilePath, false, aLoadTaskLog, PrivateKey, lExtensionReference.Key );

                    if (lBusinessProject != null)
                    {
                        // The business step below uses a universe separate from the current
                        // project's, so it does not depend on whether Initialize has run.
                        lBusinessProject.UpdateForLoading();
                        // its document schemas are read with the square's own libraries
                        var lModuleUniverse = new RuntimeBusinessUniverse();
                        aLoadTaskLog.AddTaskResults(lModuleUniverse.LoadBusinessLibraries(ExtensionRootFolder + lExtensionReference.ProjectId + "\\lib\\"));
                        aLoadTaskLog.AddTaskResults(lBusinessProject.UpdateForLoadingBusiness(lModuleUniverse));

                        // Expiry is compared with the local current time; an expired module is
                        // discarded after it was loaded.
                        if (lBusinessProject.IsExpirable && lBusinessProject.ExpirationDate < DateTime.Now )
                        {
                            lBusinessProject = null;
                            if( aLoadTaskLog != null ) aLoadTaskLog.AddTaskError("Square expired.", TaskResult.TaskResultCriticality.VeryHigh, "", "The square date has expired.");
                        }
                    }
                    else
                    {
                        aLoadTaskLog.AddTaskError("Could not load the square project.", TaskResult.TaskResultCriticality.VeryHigh, "", "An error occured while trying to load the square.");
                     }
                }
                else
                {
                    aLoadTaskLog.AddTaskError("Used business square (ID='" + aBusinessExtensionId + "') not found.", TaskResult.TaskResultCriticality.VeryHigh, "", "This project uses a business square that was not found. Please check it is installed.");
                }

                if (lBusinessProject != null) lBusinessProject.Lock();
            }

            return lBusinessProject;
        }

        public bool LoadFile(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog, bool aIsProjectRepaired = true)
        {
	        bool lResult = false;
	        string lProjectFilePath = "";
            FileElementKind lFileElementKind = BpmProjectManager.FileElementKind.None;
            string lUnpackagingId = null;

	        BpmProject_Ecm lLoadedProject = null;

            // A .mlx sample: the folder named after its ProjectId beside the .mlx is copied into
            // unsaved\<new guid>\, its <ProjectId>.mlp and .dlb are renamed to <guid>.mlp and
            // .dlb, and its .pup is moved to the user profile folder as <guid>.pup. Setting the
            // project id to the guid below makes CurrentUserProfileFilePath point at that moved
            // profile.
            if (Path.GetExtension(aFilePath).ToLower() == ".mlx")
            {
                var lExtensionReference = ExtensionReference.Load(aFilePath, false, aLoadTaskLog);
                if (lExtensionReference == null)
                {
                    aLoadTaskLog.AddTaskError("Bad tutorial extension file", TaskResult.TaskResultCriticality.VeryHigh, "", "Could not open the tutorial extension file '" + aFilePath + "'.");
                }
                else
                {
                    var lProjectId = lExtensionReference.ProjectId;
                    lUnpackagingId = Guid.NewGuid().ToString();
                    var lExtensionFolderPath = Path.GetDirectoryName(aFilePath).GetEndedString("\\") + lExtensionReference.ProjectId;
                    var lRepositoryManager = new RepositoryConnectionManager_FileLocal( null );
                    foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lExtensionFolderPath, "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                    {
                        // The relative part is found by a lowercase replace, so copied file paths
                        // under the new folder come out lowercased.
                        lRepositoryManager.Pull( lRepositoryElement.FullName, GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lRepositoryElement.FullName.ToLower().Replace( lExtensionFolderPath.ToLower() + "\\", "" ), true );
                    }

                    lRepositoryManager.Pull( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".mlp", GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lUnpackagingId + ".mlp", true );
                    lRepositoryManager.Pull( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".dlb", GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lUnpackagingId + ".dlb", true );
                    RepositoryConnectionManager_FileLocal.DeleteFile( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".mlp" );
                    RepositoryConnectionManager_FileLocal.DeleteFile( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".dlb" );

                    lRepositoryManager.Pull( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".pup", UserProfileFolderPath + lUnpackagingId + ".pup", true );
                    RepositoryConnectionManager_FileLocal.DeleteFile( GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lProjectId + ".pup" );

                    lProjectFilePath = GetUnsavedProjectFolder() + lUnpackagingId + "\\" + lUnpackagingId + ".mlp";
                    lFileElementKind = BpmProjectManager.FileElementKind.Sample;
                }
            }
            else if (Path.GetExtension(aFilePath).ToLower() == ".mls")
	        {
                // A .mls solution: FilePath1 holds the project path. A bare file name with no
                // backslash is taken relative to the solution's own folder; a value with
                // backslashes, as SaveMLS writes, is made relative to the root below unless it is
                // rooted.
                var lSolutionFile = new IniFile(aFilePath);
                lProjectFilePath = lSolutionFile.Read("Projects", "FilePath" + 1);
                if (lProjectFilePath != null && ! lProjectFilePath.Contains('\\'))
                    lProjectFilePath = Path.GetDirectoryName(aFilePath).GetEndedString("\\") + lProjectFilePath;
                lFileElementKind = BpmProjectManager.FileElementKind.Solution;
	        }
	        else if (Path.GetExtension(aFilePath).ToLower() == ".mlp")
	        {
	            lProjectFilePath = aFilePath;
                lFileElementKind = BpmProjectManager.FileElementKind.Project;
	        }

	        // For an extension that matches none of the three kinds the path is still "", so it
	        // becomes ProjectRootFolder itself, which File.Exists rejects and which is reported as
	        // a missing project file.
	        if (lProjectFilePath != null && ! Path.IsPathRooted(lProjectFilePath))
	                lProjectFilePath = ProjectRootFolder + lProjectFilePath;

	        // Only a .mls file without a FilePath1 entry leads here.
	        if (lProjectFilePath == null)
            {
                aLoadTaskLog.AddTaskError( "Invalid solution file.", TaskResult.TaskResultCriticality.VeryHigh, "", "The file: '" + aFilePath + "' is an invalid solution file.");
	            return lResult;
            }
	        
            if (!File.Exists(lProjectFilePath) )
            {
                aLoadTaskLog.AddTaskError("Project file not found.", TaskResult.TaskResultCriticality.VeryHigh, "", "The project file: '" + lProjectFilePath + "' not found in solution file '" + aFilePath + "'.");
                return lResult;
            }

            lLoadedProject = BpmProject_Ecm.Load(lProjectFilePath, aIsCheckXml, aLoadTaskLog);

            // These checks read the whole log, so errors already in aLoadTaskLog when LoadFile is
            // called also stop the load here.
            if( aLoadTaskLog.HasTaskErrorsOrExceptions() ) return lResult;

            lLoadedProject.SolutionFilePath = aFilePath;

            if (lFileElementKind == FileElementKind.Sample)
            {
                lLoadedProject.Id = lUnpackagingId;
            }

	        lLoadedProject.UpdateForLoading();

	        // The module is loaded before Initialize, so an error up to this point returns false
	        // with CurrentProject and the runtime of the previous project unchanged.
	        BpmProject_Ecm lBusinessProject = ModuleExtensionProject( lLoadedProject.ModuleExtensionId, aLoadTaskLog );

            if (aLoadTaskLog.HasTaskErrorsOrExceptions() ) return lResult;

            aLoadTaskLog.AddTaskResults( Initialize(lLoadedProject));

            // Uses the universe Initialize just built, which holds the loaded project's own
            // libraries.
            lLoadedProject.UpdateForLoadingBusiness( mBusinessUniverse );

            lLoadedProject.MergeModule(lBusinessProject);

	        // A missing or unreadable profile is replaced by a fresh one and saved; the warning
	        // goes to a local log that is not returned, so it does not change the result.
	        if (!String.IsNullOrEmpty(CurrentUserProfileFilePath) )
	        {
		        var lUserReadLog = new TaskLog();
                CurrentProject.UserProject = UserBpmProject.Load(CurrentUserProfileFilePath, false, lUserReadLog);
                if (CurrentProject.UserProject == null)
                {
                    CurrentProject.UserProject = new UserBpmProject();
                    CurrentProject.UserProject.Save(CurrentUserProfileFilePath);
                    lUserReadLog.AddTaskWarning("User project configuration not found or corrupted.", TaskResult.TaskResultCriticality.VeryHigh, "");
                }
            }

			// Repair is optional so callers can load a project without the analyzer changing it.
			if( aIsProjectRepaired )
			{
				if (Analyzer != null) Analyzer.Repair( GetProjectLibraryFolder(), true );

				if( lLoadedProject != null ) lLoadedProject.LastSaveDate = DateTime.Now;
			}

            lResult = !aLoadTaskLog.HasTaskErrorsOrExceptions();

	        if (!lResult) return lResult;
	        
	        mIsProjectStartedUp = true;

			// Only solution files become the current solution path; loading a .mlp or .mlx leaves
			// the previous value.
			if(  lFileElementKind == FileElementKind.Solution ) 
				mCurrentMLSFilePath = aFilePath;

	        return lResult;
        }

        /// <summary>
        /// Builds a module package: a staging folder ExtensionRootFolder\temp\ gets a copy of the
        /// project folder under &lt;id&gt;\ without logs and .rep files, an optional tutorial under
        /// tutorial\, the exported project written over &lt;id&gt;\&lt;id&gt;.mlp, and an extension
        /// reference; the whole staging folder is then zipped to aFilePath. Staging is always
        /// deleted at the end, even on failure, and errors come back in the log.
        /// </summary>
        public TaskLog BuildModule(string aFilePath, string aPublicKey, bool aIsRegistrable, DateTime? aExpirationDate, string aPrice, string aOwnerDomainId, string aPurchaseUrl, string aInformationUrl, string aLastVersion = null, string aVersioningFormat = "0.0.0.*")
        {
            var lLog = new TaskLog();
            if( CurrentProject == null ) return lLog;
            var lUnpackagingFolderPath = ExtensionRootFolder + "temp\\";
            try
            {
                // An existing package at the target path is removed first so the zip is written
                // fresh.
                if (File.Exists(aFilePath)) RepositoryConnectionManager_FileLocal.DeleteFile(aFilePath);
                if (!Directory.Exists(Path.GetDirectoryName(aFilePath))) Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));

                // Clears whatever an earlier build or install left in the shared staging folder.
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath);

                Directory.CreateDirectory(lUnpackagingFolderPath);
                Directory.CreateDirectory(lUnpackagingFolderPath + CurrentProject.Id + "\\");
                var lRepositoryManager = new RepositoryConnectionManager_FileLocal(null);
                var lProjectFolderPath = GetProjectFolder();
                foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lProjectFolderPath, "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                {
                    lRepositoryManager.Pull( lRepositoryElement.FullName, lUnpackagingFolderPath + CurrentProject.Id + "\\" + lRepositoryElement.FullName.Substring( lProjectFolderPath.Length ), true );
                }
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath + CurrentProject.Id + "\\logs");

                foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lUnpackagingFolderPath + CurrentProject.Id + "\\files", "*.rep", true, RepositoryElement.RepositoryElementKind.File ) )
                {
                    RepositoryConnectionManager_FileLocal.DeleteFile(lRepositoryElement.FullName);
                }

                // A tutorial exists when root\<project Name>@tutorial.mls is present; its
                // Module/ProjectId value names the tutorial project's folder and file under the
                // root.
                var lTutorialListFilePath = ProjectRootFolder + CurrentProject.Name + "@tutorial.mls";
                if (File.Exists(lTutorialListFilePath))
                {
                    var lListFile = new IniFile(lTutorialListFilePath);
                    var lFileName = lListFile.Read("Module", "ProjectId");
                    if (lFileName != null)
                    {
                        var lTutorialProject = BpmProject_Ecm.Load(ProjectRootFolder + lFileName + "\\" + lFileName + ".mlp", false, lLog);
                        if (lTutorialProject != null)
                        {
                            foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( ProjectRootFolder + lFileName + "\\", "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                            {
                                // Root-relative paths come from a lowercase replace, so the
                                // tutorial lands at tutorial\<tutorial id>\... inside the staged
                                // project, with lowercased paths.
                                lRepositoryManager.Pull( lRepositoryElement.FullName, lUnpackagingFolderPath + CurrentProject.Id + "\\tutorial\\" + lRepositoryElement.FullName.ToLower().Replace( ProjectRootFolder.ToLower(), "" ), true );
                            }
                            RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath + CurrentProject.Id + "\\tutorial\\" + lFileName + "\\logs");
                            foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lUnpackagingFolderPath + CurrentProject.Id + "\\tutorial\\" + lFileName + "\\files", "*.rep", true, RepositoryElement.RepositoryElementKind.File ) )
                            {
                                RepositoryConnectionManager_FileLocal.DeleteFile(lRepositoryElement.FullName);
                            }

                            //Set in temp folder path (unpackaged folders)
                            lRepositoryManager.Pull( UserProfileFolderPath + lFileName + ".pup", lUnpackagingFolderPath + CurrentProject.Id + "\\tutorial\\" + lFileName + "\\" + lFileName + ".pup", true );

                            //Setting of the tutorial extension
                            var lTutorialExtensionFile = lUnpackagingFolderPath + CurrentProject.Id + "\\tutorial\\" + lFileName + ".mlx";
                            // The .mlx is placed in tutorial\ beside the folder named after
                            // ProjectId, which is where LoadFile looks for the sample's files.
                            var lExtensionReference = new ExtensionReference
                                                          {
                                                              FileName = Path.GetFileName(lTutorialExtensionFile),
                                                              ProjectId = lFileName,
                                                              IsRegistrable = false,
                                                              Version = lTutorialProject.Version,
                                                              IsExpirable = false,
                                                              ExpirationDate = default(DateTime),
                                                              Name = lTutorialProject.Name,
                                                              Title = lTutorialProject.Title,
                                                              Description = lTutorialProject.Description,
                                                              Kind = ExtensionReference.ExtensionElementKind.Sample,
                                                              Author = lTutorialProject.Author,
                                                              IsActivated = false
                                                          };
                            lExtensionReference.Save(lTutorialExtensionFile);
                        }
                    }
                }

                //El module
                var lTempMainProjectFilePath = lUnpackagingFolderPath + CurrentProject.Id + "\\" + CurrentProject.Id + ".mlp";
                var lVersion = aLastVersion;
                // Export rewrites the staged project file; lVersion receives the version Export
                // settles on from aLastVersion and aVersioningFormat.
                lLog.AddTaskResults(CurrentProject.Export(lTempMainProjectFilePath, PrivateKey, aPublicKey, aExpirationDate, aOwnerDomainId, aPurchaseUrl, out lVersion, aLastVersion, aVersioningFormat));

                // The reference and the zip are produced only when nothing so far logged an error
                // or exception.
                if (! lLog.HasTaskErrorsOrExceptions() )
                {
                    //Mise a jour des infos de bourse
                    var lExtensionReference = new ExtensionReference
                                                  {
                                                      FileName = Path.GetFileName(aFilePath),
                                                      Key = aPublicKey,
                                                      ProjectId = CurrentProject.Id,
                                                      IsRegistrable = aIsRegistrable,
                                                      Version = lVersion,
                                                      IsExpirable = aExpirationDate.HasValue,
                                                      ExpirationDate = aExpirationDate ??  default(DateTime),
                                                      Name = CurrentProject.Name,
                                                      Title = CurrentProject.Title,
                                                      Description = CurrentProject.Description,
                                                      Kind = ExtensionReference.ExtensionElementKind.BusinessModule,
                                                      Author = CurrentProject.Author,
                                                      Price = aPrice,
                                                      PurchaseUrl = aPurchaseUrl,
                                                      InformationUrl = aInformationUrl,
                                                      Limitations = new List<ProductLimitation>( CurrentProject.Limitations ),
                                                      IsActivated = false
                                                  };

                    // The id is the project id, which is what GetBusinessExtensionReference
                    // compares with a project's ModuleExtensionId.
                    lExtensionReference.Id = CurrentProject.Id;
                    // Limitation titles and descriptions are filled from the current universe's
                    // metrics when one with the same unique name is found; others keep what the
                    // project holds.
                    if (BusinessUniverse != null)
                    {
                        foreach (var lProductLimitation in lExtensionReference.Limitations)
                        {
                            var lBusinessMetrics = BusinessUniverse.GetBusinessMetricsWithUniqueName(lProductLimitation.BusinessMetricsUniqueName);
                            if (lBusinessMetrics != null)
                            {
                                lProductLimitation.DisplayedTitle = lBusinessMetrics.Title;
                                lProductLimitation.Description = lBusinessMetrics.Description;
                            }
                        }
                    }
                    
                    lExtensionReference.Save(lUnpackagingFolderPath + CurrentProject.Id);

                    //Zip dans le fichier destination
                    lLog.AddTaskResults(ZipHelper.ZipFolder(lUnpackagingFolderPath, aFilePath, null, "*.*", SearchOption.AllDirectories));
                }
            }
            catch (Exception e)
            {
                lLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "msq_base_wdl");
            }
            finally
            {
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath);
            }
            return lLog;
        }

        /// <summary>
        /// Unzips a module package into ExtensionRootFolder\temp\, drops its META-INF folder,
        /// copies the tutorial\ part to ProjectRootFolder\tutorial\... and everything else to the
        /// same relative paths under ExtensionRootFolder. The reference list is not refreshed here;
        /// UpdateBusinessModules must be called for the new module to be found.
        /// </summary>
        public TaskLog InstallModule( string aFilePath)
        {
            var lLog = new TaskLog();
            var lUnpackagingFolderPath = ExtensionRootFolder + "temp\\";
            try
            {
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath);
                if( !Directory.Exists(lUnpackagingFolderPath ) ) Directory.CreateDirectory(lUnpackagingFolderPath);

                // Unzip problems are logged, but the copy steps still run on whatever was
                // unpacked.
                lLog.AddTaskResults(ZipHelper.Unzip(aFilePath, lUnpackagingFolderPath));

                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath + "META-INF\\");

                var lRepositoryManager = new RepositoryConnectionManager_FileLocal( null );

                foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lUnpackagingFolderPath + "tutorial\\", "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                {
                    // The relative part is found with a case-sensitive replace of the staging
                    // path, e.g. temp\tutorial\t1\t1.mlp goes to root\tutorial\t1\t1.mlp.
                    lRepositoryManager.Pull( lRepositoryElement.FullName, ProjectRootFolder + lRepositoryElement.FullName.Replace( lUnpackagingFolderPath, "" ), true );
                }
                // Removed before the second pass so tutorial files are not also copied into the
                // extension root.
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath + "tutorial\\");

                foreach ( var lRepositoryElement in lRepositoryManager.GetRepositoryElements( lUnpackagingFolderPath, "*.*", true, RepositoryElement.RepositoryElementKind.File ) )
                {
                    lRepositoryManager.Pull( lRepositoryElement.FullName, ExtensionRootFolder + lRepositoryElement.FullName.Replace( lUnpackagingFolderPath, "" ), true );
                }
            }
            catch (Exception e)
            {
                lLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "msq_base_wdl");
            }
            finally
            {
                RepositoryConnectionManager_FileLocal.DeleteFolder(lUnpackagingFolderPath);
                // Both the staging folder and an install folder under the extension root are
                // removed whether the install succeeded or not.
                RepositoryConnectionManager_FileLocal.DeleteFolder(ExtensionRootFolder + "install\\");
            }
            return lLog;
        }

        public ExtensionReference GetBusinessExtensionReference(string aBusinessExtensionId)
        {
            if (aBusinessExtensionId == null) return null;

            // Case-insensitive match on Id; the first match wins when ids repeat, and null is
            // returned when none matches.
            return mBusinessExtensionReferences.FirstOrDefault(lReference => lReference.Id.ToLower() == aBusinessExtensionId.ToLower());
        }

        /// <summary>
        /// Rebuilds the reference list from the *.mlx files directly in aExtensionFolderPath,
        /// creating the folder if missing. Files that fail to load are skipped, with their errors
        /// left in the returned log. FileName is reset to the actual file name.
        /// </summary>
        public TaskLog UpdateBusinessModules(string aExtensionFolderPath)
        {
            var lLog = new TaskLog();
            mBusinessExtensionReferences = new List<ExtensionReference>();

            if (!Directory.Exists(aExtensionFolderPath)) Directory.CreateDirectory(aExtensionFolderPath);

            foreach (var lExtensionFile in Directory.GetFiles(aExtensionFolderPath, "*.mlx", SearchOption.TopDirectoryOnly))
            {
                var lExtensionReference = ExtensionReference.Load(lExtensionFile, false, lLog);
                if (lExtensionReference == null) continue;

                lExtensionReference.FileName = Path.GetFileName(lExtensionFile);
                mBusinessExtensionReferences.Add(lExtensionReference);
            }

            return lLog;
        }

        /// <summary>
        /// Reads the Module/ModuleExtensionId entry that SaveMLS writes into a solution file and
        /// compares it case-insensitively; a null square id or a missing entry gives false.
        /// </summary>
        public static bool IsProjectUsingSquare(string aFilePath, string aSquareId)
        {
            if (aSquareId == null) return false;

            var lSolutionFile = new IniFile(aFilePath);
            var lModuleExtensionId = lSolutionFile.Read("Module", "ModuleExtensionId");
            if (lModuleExtensionId == null) return false;

            return lModuleExtensionId.ToLower() == aSquareId.ToLower();
        }

        public void DeleteUnsavedFolder()
        {
            var lUnsavedFolderPath = GetUnsavedProjectFolder();
            RepositoryConnectionManager_FileLocal.DeleteFolder(lUnsavedFolderPath);
        }

	    /// <summary>
	    /// Removes leftovers from both roots. In the extension root, a subfolder goes when no
	    /// &lt;folder name&gt;.mlx sits beside it or when it holds no .mlp directly, so a leftover
	    /// temp folder is removed; a root-level file goes when it is not a .mlx or has no matching
	    /// folder. In the project root, a subfolder with no .mlp directly inside is removed, which
	    /// also takes the unsaved folder, since its projects sit one level deeper. Folder deletion
	    /// errors are ignored; file deletion errors are not caught.
	    /// </summary>
	    public void ClearFolders()
	    {
		    //Folder deproject extension
		    if (ExtensionRootFolder != null && Directory.Exists(ExtensionRootFolder))
		    {
			    foreach (var lExtensionFolder in Directory.GetDirectories(ExtensionRootFolder))
			    {
				    if (Directory.Exists(lExtensionFolder))
				    {
					    try
					    {
						    if (!File.Exists(ExtensionRootFolder + Path.GetFileName(lExtensionFolder) + ".mlx") ||
							    Directory.GetFiles(lExtensionFolder, "*.mlp").Length == 0)
						    {
							    RepositoryConnectionManager_FileLocal.DeleteFolder(lExtensionFolder);
						    }
					    }
					    catch
					    {
						    // ignored
					    }
				    }
			    }
			    //Folder deproject extension
			    foreach (var lExtensionTutorialFile in Directory.GetFiles(ExtensionRootFolder))
			    {
				    if (Path.GetExtension(lExtensionTutorialFile).ToLower() != ".mlx" ||
					    !Directory.Exists(ExtensionRootFolder + Path.GetFileNameWithoutExtension(lExtensionTutorialFile)))
				    {
					    File.Delete(lExtensionTutorialFile);
				    }
			    }
		    }
		    //Folder deproject
		    if (ProjectRootFolder != null && Directory.Exists(ProjectRootFolder))
		    {
			    foreach (var lProjectFolder in Directory.GetDirectories(ProjectRootFolder))
			    {
				    if (Directory.Exists(lProjectFolder))
				    {
					    try
					    {
						    if (Directory.GetFiles(lProjectFolder, "*.mlp").Length == 0)
						    {
							    RepositoryConnectionManager_FileLocal.DeleteFolder(lProjectFolder);
						    }
					    }
					    catch
					    {
						    // ignored
					    }
				    }
			    }
		    }
	    }

	    #endregion

        #region Private -------------------------------------------------------

        /// <summary>
        /// False when the reference has no ProjectId; otherwise compares its Id with the current
        /// project's module extension id, ignoring case.
        /// </summary>
        private bool IsCurrentModuleExtension(ExtensionReference aExtensionReference)
        {
            if (aExtensionReference.ProjectId == null) return false;

            return aExtensionReference.Id.ToLower() == CurrentProject.ModuleExtensionId.ToLower();
        }

        #endregion
    }
}
