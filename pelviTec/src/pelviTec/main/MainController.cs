/*
 * Central controller for a WPF application: the constructor builds the license manager, the
 * application manager and the BPM project manager from the executable's folder, and Initialize
 * then starts the application, logs the Windows user into a session, checks external BPM engines,
 * schedules update checks and validates the license before showing or shutting down the main
 * window. Most other members read state that Initialize set up (SessionManager, ProjectManager,
 * the repository folder) and fall back to defaults while it is missing. Viewers for schemas,
 * formats and documents are loaded from project library DLLs through reflection. Navigation, panel
 * display, status messages and licence display are virtual methods with empty bodies here, which
 * the shared logic calls as hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using raldelio;
using cor_runtime_wdl;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.data.schema;
using raldelio.data.settings;
using raldelio.system.tracking;
using cor_runtime_wdl.application;
using cor_runtime_wdl.application.system;
using cor_runtime_wdl.application.rights;
using cor_runtime_wdl.application.options;
using raldelio.system.tasks;
using selneRia.classes.versioning;
using sydeVan.projects.extensions;
using selneRia.classes.licenses;
using selneRia.classes.products;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Threading;
using sydeVan.projects;
using sydeVan.projects.bpm;
using sydeVan.classes.engine;
using pbl_bizLibBpm_blb.classes.actions;
using pelviTec.controls;
using pelviTec.controls.attributes;
using raldelio.system.assembly;
using zallelor_winControls_wdl.classes.actions;
using pelviTec.controls.information;
using raldelio.business.libraries;
using selneRia.classes.limitations;
using raldelio.business.universe;
using raldelio.system;
using System.Security.Principal;
using raldelio.system.versioning;
using sydeVan.projects.bpm_ecm;
using pbl_bizLibSession_blb.classes;
using pbl_bizLibSession_blb.classes.navigation;
using pbl_bizLibSession_blb.classes.preferences;
using pbl_bizLibSession_blb.classes.selection;

namespace pelviTec.main
{
    /// <summary>
    /// Represents the main controller of the application.
    /// </summary>
    public class MainController
    {
        #region Enumerators

        /// <summary>
        /// Two modes a window can be opened in, inserting a new item or editing an existing one.
        /// </summary>
        public enum WindowMode : int
        {
            Insertion,
            Edition
        }

        #endregion

        #region Structures

        /// <summary>
        /// Enabled and disabled image pairs for the back, forward, home and refresh navigation
        /// buttons.
        /// </summary>
        public struct MainController_ImageSourceSet
        {
		    public BitmapImage Source_Back;
		    public BitmapImage Source_BackDisabled;
		    public BitmapImage Source_Forward;
		    public BitmapImage Source_ForwardDisabled;
		    public BitmapImage Source_Home;
		    public BitmapImage Source_HomeDisabled;
            public BitmapImage Source_RefreshPage;
            public BitmapImage Source_RefreshPageDisabled;
        }

        /// <summary>
        /// Images that can be swapped per deployment; holds only the background logo.
        /// </summary>
        public struct MainController_CustomImageSourceSet
        {
            public BitmapImage Source_BackgroundLogo;
        }

        #endregion

        #region Accessors (Setter/Getter)

        /// <summary>
        /// Navigation history of the visitor. RefreshCurrentPanel, UpdateInformationMessages and
        /// GetCurrentNavigationSectionName read its current section.
        /// </summary>
        public VisitorNavigation Navigation { get; set; }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        public bool IsRecordScrollPosition { get; set; }
        #endregion

        #region Accessors (Setter/Getter)

        /// <summary>
        /// One-shot WinForms timer that delays the update check; StartUpdateCheck stops any
        /// previous instance before replacing it.
        /// </summary>
        private System.Windows.Forms.Timer myUpdateStatusTimer = null;

        #endregion

        #region Members

        /// <summary>
        /// Preferences of the logged-in visitor. When there is no session or the visitor has none,
        /// a fresh default object is built on every read, so changes made to that fallback are not
        /// kept between reads.
        /// </summary>
        public UserPreferenceStatement UserPreferenceStatement
        {
            get
            {
                UserPreferenceStatement aUserPreferenceStatement = null;
                if (SessionManager != null)
                    aUserPreferenceStatement = SessionManager.CurrentVisitor.PreferenceStatement;
                if (aUserPreferenceStatement == null)
                {
                    // Defaults come from the application options when the application manager
                    // exists, otherwise from the hard-coded theme and culture below.
                    aUserPreferenceStatement = new UserPreferenceStatement();
                    if (ApplicationManager != null)
                    {
                        aUserPreferenceStatement.CurrentTheme = ApplicationManager.OptionStatement.DefaultTheme;
                        aUserPreferenceStatement.CurrentUICultureName = ApplicationManager.OptionStatement.DefaultUICultureName;
		                // Repair runs after the theme and culture are set, so it is handed a
		                // statement that already holds the option defaults.
		                aUserPreferenceStatement.Repair(ApplicationManager.OptionStatement);
                    }
                    else
                    {
                        // Last-resort defaults when neither a session nor an application manager
                        // exists, for example before the constructor has finished.
                        aUserPreferenceStatement.CurrentTheme = "default";
                        aUserPreferenceStatement.CurrentUICultureName = "en";
                    }
                }
                return aUserPreferenceStatement;
            }
        }

        /// <summary>
        /// Selection state of the current visitor, or a new empty statement on each read when no
        /// session exists.
        /// </summary>
        public UserSelectionStatement UserSelectionStatement
        {
            get
            {
                if(SessionManager != null)
                    return SessionManager.CurrentVisitor.SelectionStatement;
                else
                    return new UserSelectionStatement();
            }
        }

		/// <summary>
		/// Log to write task results into: the session log when logged in, otherwise the
		/// application log, otherwise a new log that nothing else holds.
		/// </summary>
		public TaskLog TaskLog
		{
			get
			{
				if(SessionManager != null)
					return SessionManager.TaskLog;
				else if(ApplicationManager != null)
					return ApplicationManager.TaskLog;
				else
					return new TaskLog();
			}
		}

        /// <summary>
        /// Created by the constructor; Initialize calls Start on it, so almost every other member
        /// needs it to be non-null.
        /// </summary>
        private ApplicationManager myApplicationManager = null;

        public System.Windows.Window MainWindow
        {
            get
            {
                return myMainWindow;
            }
            set
            {
                myMainWindow = value;
            }
        }

        private System.Windows.Window myMainWindow;

        public MainController_ImageSourceSet MainImageSourceSet
        {
            get { return myMainImageSourceSet; }
            set { myMainImageSourceSet = value; }
        }

        private MainController_ImageSourceSet myMainImageSourceSet;

        public MainController_CustomImageSourceSet CustomImageSourceSet
        {
            get { return myCustomImageSourceSet; }
            set { myCustomImageSourceSet = value; }
        }

        private MainController_CustomImageSourceSet myCustomImageSourceSet;

        public ApplicationManager ApplicationManager
        {
            get { return myApplicationManager; }
            set { myApplicationManager = value; }
        }

        private SessionManager mySessionManager = null;

        public SessionManager SessionManager
        {
            get { return mySessionManager; }
            set { mySessionManager = value; }
        }
        /// <summary>
        /// Section panels registered through AddSectionPanel, looked up by control name without
        /// regard to case.
        /// </summary>
        protected List<UserControl> mySectionPanels = new List<UserControl>();

        /// <summary>
        /// When non-null, StartUpdateCheck returns without starting a new check timer.
        /// </summary>
        protected string myUpdateSetupFilePath = null;

        /// <summary>
        /// Key handed to the main license manager, the project manager and every module license
        /// manager built by GetModuleLicenseManager.
        /// </summary>
        protected string myPrivateKey;

        public BpmEngine BpmEngine
        {
            get { return myBpmEngine; }
            set { myBpmEngine = value; }
        }

        private BpmEngine myBpmEngine = null;
        /// <summary>
        /// Messages of the selected project that passed their display rules;
        /// UpdateInformationMessages replaces the whole list on each call.
        /// </summary>
        public List<AutomaticMessage> InformationMessages
        {
            get { return myInformationMessages; }
            set { myInformationMessages = value; }
        }

        private List<AutomaticMessage> myInformationMessages = new List<AutomaticMessage>();

        public ProductInformation ProductInformation
        {
            get { return myProduct; }
            set { myProduct = value; }
        }

        private ProductInformation myProduct;

        /// <summary>
        /// Days left on the main product's trial, or -1 until CheckProductValidityWithLicense
        /// stores a value for a non-module product.
        /// </summary>
        protected int myRemainingDayNumber = -1;

        /// <summary>
        /// Counts UpdateInformationMessages calls since the project start-up flag was last seen; it
        /// stops rising at 4 and decides whether messages are shown in start-up mode.
        /// </summary>
        private int myProjectStartUpCounter = 0;

        public LicenseManager LicenseManager
        {
            get { return myLicenseManager; }
            set { myLicenseManager = value; }
        }

        private LicenseManager myLicenseManager;

        /// <summary>
        /// License manager of the current module; CheckModuleValidity and GetHelpFilePath_Module
        /// read it, and only the setter assigns it in this class.
        /// </summary>
        public LicenseManager ModuleLicenseManager
        {
            get { return myModuleLicenseManager; }
            set { myModuleLicenseManager = value; }
        }

        private LicenseManager myModuleLicenseManager;

        public string DirectoryPath
        {
            get { return myDirectoryPath; }
            set { myDirectoryPath = value; }
        }

        private string myDirectoryPath;

        public List<UpdateRequest> ModuleUpdateRequests
        {
            get { return myModuleUpdateRequests; }
            set { myModuleUpdateRequests = value; }
        }

        private List<UpdateRequest> myModuleUpdateRequests = new List<UpdateRequest>();

        public SmartListView.SmartListView_ImageSourceSet SmartListView_ImageSourceSet
        {
            get { return mySmartListView_ImageSourceSet; }
            set { mySmartListView_ImageSourceSet = value; }
        }

        private SmartListView.SmartListView_ImageSourceSet mySmartListView_ImageSourceSet;

        /// <summary>
        /// Current project of the project manager, or null when there is no project manager.
        /// </summary>
        public BpmProject_Ecm SelectedProject
        {
            get
            {
                return myProjectManager != null ? myProjectManager.CurrentProject : null;
            }
        }

        public BpmProjectManager ProjectManager
        {
            get { return myProjectManager; }
            set { myProjectManager = value; }
        }

        private BpmProjectManager myProjectManager;

        public List<ExtensionReference> CatalogueSquareReferences
        {
            get { return myCatalogSquareReferences; }
            set { myCatalogSquareReferences = value; }
        }

        private List<ExtensionReference> myCatalogSquareReferences = new List<ExtensionReference>();


        /// <summary>
        /// Square updates found by StartUpdateCheck; the background check appends to this list and
        /// does not clear it first.
        /// </summary>
        public List<UpdateRequest> CurrentUpdateRequests
        {
            get { return myCurrentUpdateRequests; }
            set { myCurrentUpdateRequests = value; }
        }

        private List<UpdateRequest> myCurrentUpdateRequests = new List<UpdateRequest>();

        public List<ExtensionReference> InstallingSquareReferences
        {
            get { return myInstallingSquareReferences; }
            set { myInstallingSquareReferences = value; }
        }

        private List<ExtensionReference> myInstallingSquareReferences = new List<ExtensionReference>();

        public DownloadBox.UpdateStatus UpdateStatus
        {
            get { return myUpdateStatus; }
            set { myUpdateStatus = value; }
        }

        private DownloadBox.UpdateStatus myUpdateStatus;
        #endregion

        #region Methods

        /// <summary>
        /// Builds the managers in dependency order: the license manager and the application manager
        /// use the executable's folder, and the project manager takes the application manager's
        /// domain pool, so the application manager must exist first.
        /// </summary>
        public MainController(
            System.Windows.Window aMainWindow,
            ProductInformation aProductInformation,
            ApplicationOptionStatement aDefinitionOptionStatement = null,
            string aPrivateKey = null,
            string aPrivateKeyIV = null,
            int aExpirationDayNumber = 20
        )
        {
            Navigation = new VisitorNavigation();
            IsRecordScrollPosition = true;

            myPrivateKey = aPrivateKey;

            // BaseDirectory ends with a separator, so later paths such as DirectoryPath +
            // "..\doc\" can be concatenated without adding one.
            myDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
            myProduct = aProductInformation;
            // The main license manager is built from the private key, its IV and the expiration
            // day count, which defaults to 20.
            myLicenseManager = new LicenseManager(
                myDirectoryPath,
                aPrivateKey,
                aPrivateKeyIV,
                aExpirationDayNumber,
                null,
                4,
                myProduct,
                aMainWindow
            );
            // The per-user data folder is the user's ApplicationData folder plus the lowercased
            // product name; myProduct must be set before this line because its Name is read here.
            myApplicationManager = new ApplicationManager(
                myDirectoryPath,
                cor_runtime_wdl.application.system.RuntimeMode.Runtime,
                aDefinitionOptionStatement,
                null,
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\" + myProduct.Name.ToLower()
            );

            // Multiple domain loading mode is passed so the project manager can load domains from
            // the shared pool.
            myProjectManager = new BpmProjectManager(
                myApplicationManager.AppDomainPool,
                myPrivateKey,
                BpmProjectManager.DomainLoadingMode.Multiple
            );

            // The main window is stored last; nothing above reads MainWindow.
            MainWindow = aMainWindow;
        }


        /// <summary>
        /// Return the product name.
        /// </summary>
        /// <returns>The product name.</returns>
        public string GetProductName()
        {
            return myProduct.Name;
        }


        /// <summary>
        /// Return the repository folder.
        /// </summary>
        /// <returns>The repository folder.</returns>
        public string GetRepositoryFolder()
        {
            // Returns the repository folder
            return ApplicationManager != null ? ApplicationManager.DataModuleDictionary.GetInstancePath("ECM_MAIN_RP") :
            // Returns the default repository folder
            Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }


        /// <summary>
        /// Return the project root folder.
        /// </summary>
        /// <returns>The project root folder.</returns>
        public string GetProjectRootFolder()
        {
            // Returns the project root folder
            return this.GetRepositoryFolder() + @"projects\";
        }


        /// <summary>
        /// Return the extension root folder.
        /// </summary>
        /// <returns>The extension root folder.</returns>
        public string GetExtensionRootFolder()
        {
            // Returns the extension root folder
            return this.GetRepositoryFolder() + @"extensions\";
        }


        /// <summary>
        /// Return the runtime root folder.
        /// </summary>
        /// <returns>The runtime root folder.</returns>
        public string GetRuntimeRootFolder()
        {
            // Returns the runtime root folder
            return this.GetRepositoryFolder() + @"runtime\";
        }

        /// <summary>
        /// Return projects in repository
        /// </summary>
        public List<FileInfo> GetRepositoryProjects()
        {
            List<FileInfo> aProjectList = new List<FileInfo>();

            // Lists only files directly in the project root whose name ends with ".mls", ignoring
            // case; subfolders are not searched and no order is imposed beyond the file system's.
            foreach (string aFilePath in System.IO.Directory.GetFiles(GetProjectRootFolder()).Where(e => e.ToLower().EndsWith(".mls")))
            {
                aProjectList.Add(new FileInfo(aFilePath));
            }

            return aProjectList;
        }

        /// <summary>
        /// Return recend projects
        /// </summary>
        /// <returns>List of FileInfo for recent projects.</returns>
        public List<FileInfo> GetRecentProjects()
        {
            // Reads the "recentProjects" preference, keeps existing non-.mlx files and prunes
            // stale entries from the stored preference; without a session it returns an empty
            // list.
            List<FileInfo> aRecentProjects = new List<FileInfo>();

            if (SessionManager != null)
            {
                List<string> aRecentProjectFilePaths = SessionManager.CurrentVisitor.PreferenceStatement.GetAttributeStringValues("recentProjects");

                if (aRecentProjectFilePaths != null)
                {
                    // Duplicates are removed ignoring case before the count comparison below, so
                    // repeated paths alone do not cause the preference to be rewritten.
                    List<string> aRecentProjectFilePaths_WithoutDuplicate = aRecentProjectFilePaths.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
                    foreach (string aRecentProjectFilePath in aRecentProjectFilePaths_WithoutDuplicate)
                    {

                        // A path is kept only if the file still exists and its extension is not
                        // ".mlx" in any case.
                        if (File.Exists(aRecentProjectFilePath) && Path.GetExtension(aRecentProjectFilePath).ToLower() != ".mlx")
                            aRecentProjects.Add(new FileInfo(aRecentProjectFilePath));
                    }
                    // Rewrites and saves the preference only when some entry was dropped; for
                    // example, 5 distinct paths of which 1 was deleted from disk are saved back as
                    // the 4 survivors.
                    if (aRecentProjects.Count != aRecentProjectFilePaths_WithoutDuplicate.Count)
                    {
                        ObjectAttribute aObjectAttribute = SessionManager.CurrentVisitor.PreferenceStatement.GetAttributeWithName("recentProjects");
                        // The attribute may be absent even though values were read, so it is
                        // created before being cleared.
                        if (aObjectAttribute == null)
                            aObjectAttribute = SessionManager.CurrentVisitor.PreferenceStatement.AddAttribute("recentProjects", null, ObjectAttributeValueType.Text);
                        aObjectAttribute.ClearValues();

                        foreach (FileInfo aFileInfo in aRecentProjects)
                            aObjectAttribute.AddValue(aFileInfo.FullName);
                        SessionManager.SavePreferences();
                    }
                }
            }

            return aRecentProjects;
        }

        /// <summary>
        /// Returns tutorial project file path.
        /// </summary>
        /// <param name="aExtensionReference">Reference of the extension holding the tutorial.</param>
        /// <returns>The tutorial project file path.</returns>
        public string GetTutorialProjectFilePath(ExtensionReference aExtensionReference)
        {
            // Returns null when the extension file is missing or its tutorial folder yields no
            // .mlx element.
            string aFilePath = null;

            RepositoryConnectionManager_FileLocal aRepositoryConnectionManager_FileLocal = new RepositoryConnectionManager_FileLocal();
            TaskLog aTaskLog = new TaskLog();
            // The extension's own file must exist in the extension root before its tutorial folder
            // is searched.
            string aLocation = GetExtensionRootFolder() + aExtensionReference.FileName;
            if (File.Exists(aLocation))
            {
                // The tutorial folder is named after the extension's ProjectId, not its file name:
                // <extension root><ProjectId>\tutorial\.
                string aLocation_tutorial = GetExtensionRootFolder() + aExtensionReference.ProjectId + @"\tutorial\";
                // Only the first element found is used; the loop breaks after taking its full
                // name.
                foreach (RepositoryElement aRepositoryElement in aRepositoryConnectionManager_FileLocal.GetRepositoryElements(aLocation_tutorial, "*.mlx", true))
                {
                    aFilePath = aRepositoryElement.FullName;
                    break;
                }
            }
            return aFilePath;
        }

        /// <summary>
        /// Delivers module license manager
        /// </summary>
        public LicenseManager GetModuleLicenseManager(ExtensionReference aExtensionReference)
        {

            // Without a reference or a ProjectId there is no folder to hold the module license, so
            // no manager is built.
            if (aExtensionReference == null || string.IsNullOrEmpty(aExtensionReference.ProjectId))
                return null;

            // Days are counted inclusively in both directions: an expiration 2.5 days ahead gives
            // 2 + 1 = 3, and one 0.5 days past gives -(0 + 1) = -1.
            int aRemainingDayNumber = -1;

            if (aExtensionReference.ExpirationDate < DateTime.Now)
                aRemainingDayNumber = -((DateTime.Now - aExtensionReference.ExpirationDate).Days + 1);
            else
                aRemainingDayNumber = (aExtensionReference.ExpirationDate - DateTime.Now).Days + 1;

            // The module license lives in <ExtensionRootFolder><ProjectId>\run. A non-expirable
            // extension is given 2 days and an expiration two days from now instead of its own
            // values.
            LicenseManager aLicenseManager = new LicenseManager(
                ProjectManager.ExtensionRootFolder + aExtensionReference.ProjectId + "\\run",
                myPrivateKey,
                aExtensionReference.Key,
                aExtensionReference.IsExpirable ? aRemainingDayNumber : 2,
                aExtensionReference.IsExpirable ? aExtensionReference.ExpirationDate : DateTime.Now.AddDays(2), 
                -1,
                new ProductInformation
                {
                    Id = "mbm_" + aExtensionReference.Name,
                    Kind = ProductInformation.ProductKind.Module,
                    Name = string.Format("{0} Square", aExtensionReference.Title.GetLabel(UserPreferenceStatement.CurrentUICultureName)),
                    AffiliateNetwork = ProductInformation.AffiliateNetwork,
                    Company = ProductInformation.Company,
                    CompanyUrl = ProductInformation.CompanyUrl,
                    CopyrightStatement = ProductInformation.CopyrightStatement,
                    Version = aExtensionReference.Version,
                    DescriptionUrl = aExtensionReference.InformationUrl,
                    ProductPurchaseUrl = aExtensionReference.PurchaseUrl,
                    Limitations = new List<ProductLimitation>(aExtensionReference.Limitations),
                    HelpFileName = "mbm_" + aExtensionReference.Name + "_userguide_{0}.pdf"
                },
                MainWindow
            );
            // When the module gets registered, the reference is marked activated and
            // non-expirable, saved under the extension root with its file name, and the licence
            // display is refreshed for both main and module licences.
            aLicenseManager.OnRegistered += delegate (object aLicenceManager, EventArgs aEventArgs)
            {
                aExtensionReference.IsActivated = true;
                aExtensionReference.IsExpirable = false;
                aExtensionReference.Save(ProjectManager.ExtensionRootFolder + aExtensionReference.FileName);
                ShowLicenceInformation(true, true);
            };
            return aLicenseManager;
        }
        /// <summary>
        /// Reset content of folders
        /// </summary>
        public void ResetFolders()
        {
            // Reset the content of the temp folder
            string aLocation = GetExtensionRootFolder();
            // Makes sure the extension root exists, then removes its temp subfolder, which the
            // update check also writes into.
            if (!Directory.Exists(aLocation))
                Directory.CreateDirectory(aLocation);
            RepositoryConnectionManager_FileLocal.DeleteFolder(aLocation + "temp");

            // Creates the project folder and clears the project manager folders
            string aProjectFolderName = this.GetProjectRootFolder();
            if (!System.IO.Directory.Exists(aProjectFolderName))
                System.IO.Directory.CreateDirectory(aProjectFolderName);
            // Requires ProjectManager; Initialize calls this only after ProjectManager.SetFolders
            // has run.
            ProjectManager.DeleteUnsavedFolder();
            ProjectManager.ClearFolders();
        }

        /// <summary>
        /// Start-up sequence. The order matters: the session must exist before preferences are read
        /// for the update check, and project folders are set before modules are updated and folders
        /// are reset.
        /// </summary>
        public virtual void Initialize()
        {
            // If the application manager fails to start, initialization stops here and the
            // window's visibility is left unchanged.
            if (!ApplicationManager.Start())
                return;

            // Main data initialization.

            string aRepositoryFolderPath = ApplicationManager.DataModuleDictionary.GetInstancePath("ECM_MAIN_RP");
            // A missing repository definition is logged as an error, and no session is created, so
            // later preference reads use the default fallback.
            if (string.IsNullOrEmpty(aRepositoryFolderPath))
            {
                ApplicationManager.TaskLog.AddTaskError("Could not retrieve the repository 'ECM_MAIN_RP'.", TaskResult.TaskResultCriticality.VeryHigh, "", "Repository 'ECM_MAIN_RP' is not defined in the data settings.");
            }
            else
            {
                // A repository path that is defined but not on disk only adds a warning here.
                if (!Directory.Exists(aRepositoryFolderPath))
                    ApplicationManager.TaskLog.AddTaskWarning("Repository 'ECM_MAIN_RP' was not found and is created.", TaskResult.TaskResultCriticality.VeryHigh, "", "Could not find the repository 'ECM_MAIN_RP' folder path '" + aRepositoryFolderPath + "'. As a consequence, this folder is created.");

                // The session's runtime folder is "runtime\" under the repository.
                mySessionManager = new SessionManager(ApplicationManager, GetRuntimeRootFolder());

                // Logs in under the current Windows account name and merges the login results into
                // the application log.
                ApplicationManager.TaskLog.AddTaskResults(SessionManager.LogIn(WindowsIdentity.GetCurrent().Name));

                // Rights and the user profile folder are set only when the login produced no
                // errors or exceptions.
                if (!SessionManager.TaskLog.HasTaskErrorsOrExceptions())
                {
                    // Grants the permissions returned by GetPermissions under the "*" key; the
                    // base GetPermissions returns an empty list.
                    SessionManager.CurrentVisitor.DefineRightStatement("*", null, GetPermissions());

                    // Definition of user profiles folderPath
                    ProjectManager.UserProfileFolderPath = mySessionManager.RuntimeRootFolder + @"users\" + SessionManager.CurrentVisitor.UserId;
                }
            }

            // Engine check warnings are added here, so the log check below also sees them.
            ApplicationManager.TaskLog.AddTaskResults(CheckEngine());
            // Errors and exceptions show a status message, while warnings alone are only saved to
            // the log file.
            if (ApplicationManager.TaskLog.HasTaskErrorsOrExceptionsOrWarnings())
            {
                string aTaskLogFilePath = ApplicationManager.TaskLog.GetLogFilePath(TaskLog.LogMode.SnapAndXmlDynamic);

                if (ApplicationManager.TaskLog.HasTaskErrorsOrExceptions())
                    ShowStatusMessage("An error occured while initializing the application.", TaskResult.TaskResultKind.Error, aTaskLogFilePath);
                // Enregistre les logs
                ApplicationManager.TaskLog.SaveXml(aTaskLogFilePath);
            }

            // Gives the project manager the repository's projects and extensions folders;
            // UpdateBusinessModules and ResetFolders depend on these.
            ProjectManager.SetFolders(this.GetProjectRootFolder(), GetExtensionRootFolder());

            // Comes from the session preferences when logged in, otherwise from the default
            // statement.
            bool? aIsUpdateChecked = (bool?)UserPreferenceStatement.GetAttributeValue("IsUpdateChecked");
            // Starts the check only when the value is present and true; a missing attribute leaves
            // update checks off.
            if (aIsUpdateChecked.GetValueOrDefault() & aIsUpdateChecked.HasValue)
            {
                bool? aIsModuleUpdateChecked = (bool?)UserPreferenceStatement.GetAttributeValue("IsModuleUpdateChecked");
                // Modules are also checked only when their preference is present and true.
                StartUpdateCheck(aIsModuleUpdateChecked.GetValueOrDefault() && aIsModuleUpdateChecked.HasValue);
            }

            ProjectManager.UpdateBusinessModules(GetExtensionRootFolder());

            // Pack URIs point to icons compiled into the pelviTec assembly under
            // app_templates/default/mime_all, with one enabled and one disabled image per list
            // action.
            this.SmartListView_ImageSourceSet = new global::pelviTec.controls.SmartListView.SmartListView_ImageSourceSet()
            {
                Source_Add = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add.png")),
                Source_AddDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add_disabled.png")),
                Source_View = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_view.png")),
                Source_ViewDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_view_disabled.png")),
                Source_Edit = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_EditDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit_disabled.png")),
                Source_Delete = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete.png")),
                Source_DeleteDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete_disabled.png")),
                Source_Duplicate = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_duplicate.png")),
                Source_DuplicateDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_duplicate_disabled.png")),
                Source_MoveDown = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_moveDown.png")),
                Source_MoveDownDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_moveDown_disabled.png")),
                Source_MoveUp = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_moveUp.png")),
                Source_MoveUpDisabled = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_moveUp_disabled.png")),
                Source_Refresh = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_refresh.png"))
            };

            // Product validity check
            if (CheckProductValidity())
            {
                // A valid license shows the window and resets the working folders.
                MainWindow.Visibility = Visibility.Visible;
                // Initializes the extension folder
                ResetFolders();
            }
            else
            {
                // An invalid check can still leave the license manager active, for example after
                // the user registers from the dialog CheckProductValidity shows, in which case
                // start-up continues normally.
                if (this.myLicenseManager.IsActive)
                {
                    MainWindow.Visibility = Visibility.Visible;
                    ResetFolders();
                }
                else
                {
                    // Without an active license, the window is collapsed and the WPF application
                    // is asked to shut down.
                    MainWindow.Visibility = Visibility.Collapsed;
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Initialize the panels.
        /// </summary>
        public virtual void InitializePanels()
        {
        }


        /// <summary>
        /// Initialize a panel.
        /// </summary>
        /// <param name="aPanelName">The panel name to initialize.</param>
        public virtual void InitializePanel(string aPanelName)
        {
        }


        /// <summary>
        /// Fully initialize a panel.
        /// </summary>
        /// <param name="aPanelName">The panel name to initialize.</param>
        public virtual void FullyInitializePanel(string aPanelName)
        {
        }

        /// <summary>
        /// Schedules one update check about 10 seconds later and runs it on a background task so
        /// the UI thread is not blocked by the network call.
        /// </summary>
        public void StartUpdateCheck(bool aIsModulesAlsoChecked)
        {
            if (myUpdateStatusTimer != null)
                myUpdateStatusTimer.Stop();
            // Once an update setup file path is known, any running timer is stopped above and no
            // new check is scheduled.
            if (myUpdateSetupFilePath != null)
                return;

            // The timer is created on the calling thread and raises Tick on it, so it should be
            // started from the UI thread.
            myUpdateStatusTimer = new System.Windows.Forms.Timer();
            myUpdateStatusTimer.Interval = 10000;
            myUpdateStatusTimer.Tick += delegate (object aObject, EventArgs aEventArgs)
            {
                // Stopping on the first tick makes the timer fire only once.
                myUpdateStatusTimer.Stop();
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // A non-null request means a newer version of the main product exists; square
                    // updates are checked only when there is none.
                    UpdateRequest aUpdateRequest = myLicenseManager.CheckUpdate();

                    if (aUpdateRequest != null)
                    {

                        if (!Directory.Exists(GetExtensionRootFolder() + @"temp\"))
                            Directory.CreateDirectory(GetExtensionRootFolder() + @"temp\");
                        // The release notes go to extension root\temp\whatsnew_<module name>.txt,
                        // lowercased; a request without a module name gives "whatsnew_.txt".
                        string aHtmlInformationTextFilePath = GetExtensionRootFolder() + @"temp\whatsnew_" + (aUpdateRequest.ModuleName == null ? "" : aUpdateRequest.ModuleName.ToLower()) + ".txt";
                        System.IO.File.WriteAllText(aHtmlInformationTextFilePath, aUpdateRequest.InformationText);

                        // The prompt must run on the window's dispatcher because this code runs on
                        // a worker thread.
                        MainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            // Only a Yes answer passes the download URI to LaunchUpdateDownload;
                            // the message box also offers the notes file through its "What's new?"
                            // link.
                            if (Window_MessageBox.Show(MainWindow, "The new version " + aUpdateRequest.NewVersion + " of " + myProduct.Name + " is available.\n\n" +
                                "Your current version is " + myProduct.Version + ".\n\nDo you want to download it now?\n"
                                , "information", MessageBoxButton.YesNo, MessageBoxImage.Information, aHtmlInformationTextFilePath, "What's new?") == MessageBoxResult.Yes)
                                LaunchUpdateDownload(aUpdateRequest.DownloadUri);
                        }), DispatcherPriority.Loaded);
                    }
                    else
                    {
                        if (aIsModulesAlsoChecked)
                        {
                            // modules and squares
                            this.CurrentUpdateRequests.AddRange(this.CheckSquareUpdates());
                            // Counts the whole list, so requests left from an earlier check also
                            // cause the message to show.
                            if (this.CurrentUpdateRequests.Count > 0)
                            {
                                MainWindow.Dispatcher.BeginInvoke(new Action(delegate ()
                                {
                                    // "$$MySquares" is passed through the log file path parameter
                                    // of ShowStatusMessage.
                                    this.ShowStatusMessage("New updates of your squares are available.", TaskResult.TaskResultKind.Warning, "$$MySquares");
                                }), DispatcherPriority.Loaded);
                            }
                        }
                    }
                });
            };
            myUpdateStatusTimer.Start();
        }

        /// <summary>
        /// Checks business extensions for newer versions; callers may pass their own requests,
        /// otherwise one is built for each installed extension.
        /// </summary>
        public List<UpdateRequest> CheckSquareUpdates(
                List<UpdateCheckRequest> someUpdateCheckRequests = null
        )
        {
            if (someUpdateCheckRequests == null)
            {
                someUpdateCheckRequests = new List<UpdateCheckRequest>();
                // Each request names the module "mbm_" plus the extension name and uses the main
                // product's major update level and versioning URI.
                foreach (ExtensionReference aExtensionReference in ProjectManager.BusinessExtensionReferences)
                {
                    someUpdateCheckRequests.Add(new UpdateCheckRequest
                    {
                        CurrentVersion = aExtensionReference.Version,
                        MajorUpdateLevel = this.ProductInformation.MajorUpdateLevel,
                        ModuleName = "mbm_" + aExtensionReference.Name,
                        VersioningInformationFileUri = ProductInformation.VersioningInformationFileUri
                    });
                }
            }
            // The empty string is passed as the second argument of
            // ProductUpdateHelper.CheckUpdate.
            return ProductUpdateHelper.CheckUpdate(
                someUpdateCheckRequests,
                ""
            );
        }
        /// <summary>
        /// Builds catalogue entries from the remote versioning XML for the given culture. Any
        /// failure is swallowed, and entries added before the failure are still returned.
        /// </summary>
        public List<ExtensionReference> GetCatalogueSquares(string aUICulture = "en")
        {
            List<ExtensionReference> aResult = new List<ExtensionReference>();
            try
            {
                XDocument aVersioningDoc;
                // The URI template's {0} is replaced by the product version, and DTD processing is
                // prohibited while reading the XML.
                using (XmlReader aXmlReader = XmlReader.Create(ProductInformation.ExtensionVersioningInformationFileUri.Replace("{0}", this.ProductInformation.Version), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    aVersioningDoc = XDocument.Load(aXmlReader);
                // Descendants().First() is the document's root element, and MODULE, GLOBALLABEL
                // and MODULEVERSION tables are read from under it.
                if (aVersioningDoc != null)
                {
                    // Only MODULE items whose UDX3 child has the text "A" become catalogue
                    // entries.
                    foreach (XElement aXModulElement in aVersioningDoc.Descendants().First().Elements("MODULE").Elements("item").Where(e => (e.Element("UDX3") != null) && (e.Element("UDX3").Value == "A")))
                    {
                        ExtensionReference aExtensionReference = new ExtensionReference();
                        aExtensionReference.Kind = ExtensionReference.ExtensionElementKind.BusinessModule;
                        aExtensionReference.ProjectId = "";
                        // Throughout this parser, a missing element and the text "%NULL()" are
                        // treated alike, here giving a null name.
                        aExtensionReference.Name = (aXModulElement.Element("NAME") == null || (aXModulElement.Element("NAME").Value == "%NULL()")) ? null : aXModulElement.Element("NAME").Value;
                        // The "mbm_" prefix is stripped ignoring case, so "MBM_crm" becomes "crm".
                        // A name that is only "mbm_" is kept as it is.
                        if ((aExtensionReference.Name != null) && (aExtensionReference.Name.ToLower().StartsWith("mbm_")) && (aExtensionReference.Name.Length > 4))
                            aExtensionReference.Name = aExtensionReference.Name.Substring(4);
                        // Publisher, website and creation date follow the same missing or
                        // "%NULL()" rule as the name.
                        aExtensionReference.Author = (aXModulElement.Element("PUBLISHER") == null || (aXModulElement.Element("PUBLISHER").Value == "%NULL()")) ? null : aXModulElement.Element("PUBLISHER").Value;
                        aExtensionReference.InformationUrl = (aXModulElement.Element("WEBSITE") == null || (aXModulElement.Element("WEBSITE").Value == "%NULL()")) ? null : aXModulElement.Element("WEBSITE").Value;
                        aExtensionReference.CreationDate = (aXModulElement.Element("CREATIONDATE") == null || (aXModulElement.Element("CREATIONDATE").Value == "%NULL()")) ? null : aXModulElement.Element("CREATIONDATE").Value;



                        // The title label is the GLOBALLABEL item whose ID matches the module's
                        // TITLE_GLOBALLABEL_ID and that has a child named after the uppercased
                        // culture, for example "EN" for "en".
                        XElement aXGlobalLabelElementTitle = aVersioningDoc.Descendants().First().Elements("GLOBALLABEL").Elements("item")
                            .Where(e =>
                                (aXModulElement.Element("TITLE_GLOBALLABEL_ID") != null &&
                                e.Element("ID") != null && e.Element(aUICulture.ToUpper()) != null &&
                                (e.Element("ID").Value == aXModulElement.Element("TITLE_GLOBALLABEL_ID").Value)))
                                    .FirstOrDefault();
                        // A matching label whose culture text is "%NULL()" sets an empty title; no
                        // match leaves the title unchanged.
                        if (aXGlobalLabelElementTitle != null)
                            aExtensionReference.Title.SetValue((aXGlobalLabelElementTitle.Element(aUICulture.ToUpper()) == null || (aXGlobalLabelElementTitle.Element(aUICulture.ToUpper()).Value == "%NULL()")) ? "" : aXGlobalLabelElementTitle.Element(aUICulture.ToUpper()).Value);
                        XElement aXGlobalLabelElementDescription = aVersioningDoc.Descendants().First().Elements("GLOBALLABEL").Elements("item")
                            .Where(e =>
                                (aXModulElement.Element("DESCRIPTION_GLOBALLABEL_ID") != null &&
                                e.Element("ID") != null && e.Element(aUICulture.ToUpper()) != null &&
                                (e.Element("ID").Value == aXModulElement.Element("DESCRIPTION_GLOBALLABEL_ID").Value)))
                                    .FirstOrDefault();
                        if (aXGlobalLabelElementDescription != null)
                            aExtensionReference.Description.SetValue((aXGlobalLabelElementDescription.Element(aUICulture.ToUpper()) == null || (aXGlobalLabelElementDescription.Element(aUICulture.ToUpper()).Value == "%NULL()")) ? "" : aXGlobalLabelElementDescription.Element(aUICulture.ToUpper()).Value);

                        // Picks the newest version row for this module by sorting on the
                        // zero-padded version key, so version 1.10 ranks above 1.9.
                        XElement aXModulVersionElement = aVersioningDoc.Descendants().First().Elements("MODULEVERSION").Elements("item")
                            .Where(e =>
                                (aXModulElement.Element("ID") != null &&
                                e.Element("MODULE_ID") != null && (e.Element("MODULE_ID").Value == aXModulElement.Element("ID").Value)))
                                    .OrderByDescending(e => GetVersionSortKey(e))
                                    .FirstOrDefault();
                        if (aXModulVersionElement != null)
                        {
                            // The standard setup file URL becomes the file name; without a version
                            // row, the file name and version stay unset.
                            aExtensionReference.FileName = (aXModulVersionElement.Element("SETUPFILEURL_STANDARD") == null || (aXModulVersionElement.Element("SETUPFILEURL_STANDARD").Value == "%NULL()")) ? null : aXModulVersionElement.Element("SETUPFILEURL_STANDARD").Value;
                            // A missing or "%NULL()" creation date keeps the previous
                            // LastModificationDate.
                            aExtensionReference.LastModificationDate = (aXModulVersionElement.Element("CREATIONDATE") == null || (aXModulVersionElement.Element("CREATIONDATE").Value == "%NULL()")) ? aExtensionReference.LastModificationDate : aXModulVersionElement.Element("CREATIONDATE").Value;
                            // Missing version parts default to "0", so a row with only A=2 and B=1
                            // gives the version built from 2, 1, 0, 0.
                            aExtensionReference.Version = VersioningHelper.GetVersion(
                                aXModulVersionElement.Element("FILEVERSION_A") == null || (aXModulVersionElement.Element("FILEVERSION_A").Value == "%NULL()") ? "0" : aXModulVersionElement.Element("FILEVERSION_A").Value,
                                aXModulVersionElement.Element("FILEVERSION_B") == null || (aXModulVersionElement.Element("FILEVERSION_B").Value == "%NULL()") ? "0" : aXModulVersionElement.Element("FILEVERSION_B").Value,
                                aXModulVersionElement.Element("FILEVERSION_C") == null || (aXModulVersionElement.Element("FILEVERSION_C").Value == "%NULL()") ? "0" : aXModulVersionElement.Element("FILEVERSION_C").Value,
                                aXModulVersionElement.Element("FILEVERSION_D") == null || (aXModulVersionElement.Element("FILEVERSION_D").Value == "%NULL()") ? "0" : aXModulVersionElement.Element("FILEVERSION_D").Value
                            );
                        }
                        // Entries are added even when no version row was found.
                        aResult.Add(aExtensionReference);
                    }
                }
            }
            catch
            {
            }
            return aResult;
        }

        /// <summary>
        /// Returns a sortable key for the version of a module version element.
        /// </summary>
        /// <param name="aXElement">The module version element.</param>
        /// <returns>The version whose numbers are padded with zeros.</returns>
        private static string GetVersionSortKey(XElement aXElement)
        {
            // Builds the version from the four FILEVERSION parts with the same "0" defaults used
            // when the catalogue entry's version is read.
            string aVersion = VersioningHelper.GetVersion(
                aXElement.Element("FILEVERSION_A") == null || (aXElement.Element("FILEVERSION_A").Value == "%NULL()") ? "0" : aXElement.Element("FILEVERSION_A").Value,
                aXElement.Element("FILEVERSION_B") == null || (aXElement.Element("FILEVERSION_B").Value == "%NULL()") ? "0" : aXElement.Element("FILEVERSION_B").Value,
                aXElement.Element("FILEVERSION_C") == null || (aXElement.Element("FILEVERSION_C").Value == "%NULL()") ? "0" : aXElement.Element("FILEVERSION_C").Value,
                aXElement.Element("FILEVERSION_D") == null || (aXElement.Element("FILEVERSION_D").Value == "%NULL()") ? "0" : aXElement.Element("FILEVERSION_D").Value
            );
            // Each dotted part is padded separately, so an ordinal string comparison orders
            // versions numerically, for example 00000009 before 00000010.
            return string.Join(".", aVersion.Split('.').Select(e => GetPaddedVersionNumber(e)).ToList());
        }

        /// <summary>
        /// Returns a version number padded with zeros.
        /// </summary>
        /// <param name="aNumberText">The version number text.</param>
        /// <returns>The padded version number.</returns>
        private static string GetPaddedVersionNumber(string aNumberText)
        {
            // Text that is not an integer is treated as 0 because the TryParse result is ignored.
            int aNumber = 0;
            int.TryParse(aNumberText, out aNumber);
            // The "00000000" part of the format pads to at least eight digits; numbers longer than
            // eight digits would break the ordering.
            return aNumber.ToString("00000000.");
        }

        /// <summary>
        /// Called from the update prompt with the download URI once the user accepts; the body is
        /// empty here.
        /// </summary>
        public virtual void LaunchUpdateDownload(string aUpdateSetupFileUrl)
        {

        }

        /// <summary>
        /// Write user profile preferences
        /// </summary>
        public void SaveUserPreferences()
        {
            // Without a session there is nowhere to save, and the default preference statement is
            // discarded.
            if (SessionManager == null)
                return;

            SessionManager.SavePreferences();
        }


        /// <summary>
        /// Add recent project to user preference.
        /// </summary>
        /// <param name="aFilePath">File path of project.</param>
        public void AddRecentProject(string aFilePath)
        {
            // Appends a path to the "recentProjects" preference and saves it at once; it does
            // nothing without a session or a current visitor.
            if (SessionManager != null)
            {
                if (SessionManager.CurrentVisitor == null)
                    return;

                ObjectAttribute aObjectAttribute = SessionManager.CurrentVisitor.PreferenceStatement.GetAttributeWithName("recentProjects");
                if (aObjectAttribute == null)
                {
                    aObjectAttribute = SessionManager.CurrentVisitor.PreferenceStatement.AddAttribute("recentProjects", null, ObjectAttributeValueType.Text);
                    aObjectAttribute.ClearValues();
                }
                // Deduplication follows the add, ignoring case, and Distinct keeps the first
                // occurrence, so a path added again stays at its earlier position rather than
                // moving to the end.
                aObjectAttribute.AddValue(aFilePath);
                aObjectAttribute.Values = aObjectAttribute.Values.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
                SessionManager.SavePreferences();
            }
        }

        /// <summary>
        /// Called after a module registers and during license checks with flags telling which
        /// licence changed; the body is empty here.
        /// </summary>
        public virtual void ShowLicenceInformation(bool aIsMainLicenceUpdated, bool aIsModuleLicenceUpdated)
        {

        }

        /// <summary>
        /// Update user interface of currently targetted panel.
        /// </summary>
        public void RefreshCurrentPanel(bool aIsPanelInitialized = false)
        {
            // Nothing happens when navigation has no current section.
            if (Navigation.CurrentNavigationSection != null)
            {
                // Callers that have just initialized the panel pass true to skip a second
                // InitializePanel call.
                if (!aIsPanelInitialized)
                    this.InitializePanel(Navigation.CurrentNavigationSection.CompleteSectionName);
                // Refresh does nothing when no panel is registered under the section name.
                Refresh(GetSectionPanel(Navigation.CurrentNavigationSection.CompleteSectionName));
            }
        }

        /// <summary>
        /// Update user interface of a panel.
        /// </summary>
        /// <param name="aPanelName">The panel name to refresh.</param>
        public void RefreshPanel(string aPanelName)
        {
            Refresh(GetSectionPanel(aPanelName));
        }

        /// <summary>
        /// Fills a label with an object's title and its description as a tooltip, or clears the
        /// content when no object is given.
        /// </summary>
        public void UpdateTitleLabel(Label aLabel, BaseObject aBaseObject, string aObjectKindText = null)
        {
            if (aBaseObject != null)
            {
                // Underscores are doubled because a WPF Label reads a single underscore as an
                // access key marker. The title is shortened through StringHelper.GetShortString
                // with 60 as the length argument, and the kind text is appended in parentheses.
                aLabel.Content = raldelio.data.strings.StringHelper.GetShortString(aBaseObject.GetTitleLabel(UserPreferenceStatement.CurrentUICultureName, "*").Replace("_", "__"), 60, true) + (string.IsNullOrEmpty(aObjectKindText) ? "" : " (" + aObjectKindText + ")");
                string aDescription = aBaseObject.Description.GetLabel(UserPreferenceStatement.CurrentUICultureName);
                // An empty description gives no tooltip rather than an empty one.
                aLabel.ToolTip = string.IsNullOrEmpty(aDescription) ? null : aDescription;
            }
            else
            {
                // Only the content is cleared; any tooltip from an earlier object stays.
                aLabel.Content = "";
            }
        }

        /// <summary>
        /// Show the attribute editor.
        /// </summary>
        /// <param name="aAttribute">The attribute to editor.</param>
        /// <param name="aDefaultTabIndex">Default panel index.</param>
        /// <param name="aParentBaseObject">Parent Base Object of attribute</param>
        public virtual void ShowEditor_Attribute(ObjectAttribute aAttribute, ControlIndex aDefaultTabIndex, BaseObject aParentBaseObject = null, List<AttributeEditor.Option> someOptions = null)
        {
        }


        /// <summary>
        /// Show the document schema editor.
        /// </summary>
        /// <param name="aBaseDataSchema">The base data schema to editor.</param>
        public UserControl GetEditor_Schema(BaseDataSchema aBaseDataSchema, ObjectAttribute aObjectAttribute = null, BpmActionProfile aActionProfile = null, List<DocumentSchema> someDocumentSchemas = null)
        {
            // Returns a viewer control for a schema, or null. When no viewer can be created, the
            // user is also told through a status message.
            UserControl aResult = null;
            if (aBaseDataSchema == null)
                return null;

            try
            {
			    string aDataClassKindCode = "";
			    // The kind code written by GetBusinessObjectKind selects which viewer class the
			    // business universe maps for the "winForms" flavour.
			    ProjectManager.BusinessUniverse.GetBusinessObjectKind(aBaseDataSchema, out aDataClassKindCode);
			    raldelio.system.assembly.AssemblyHelper.ClassReference aClassReference = ProjectManager.BusinessUniverse.GetAssemblyReference(BusinessLibrary.BusinessObjectViewerKind.DocumentSchemaViewer, aDataClassKindCode, "winForms");
                // No assembly name means no viewer is registered for this kind, and the result
                // stays null.
                if (aClassReference.AssemblyName != null)
                {
                    // The viewer DLL is loaded from the current project's library folder using the
                    // mapped assembly name.
                    Assembly aAssembly = Assembly.LoadFrom(ProjectManager.GetProjectLibraryFolder() + aClassReference.AssemblyName + ".dll");
                    if (aAssembly != null)
                    {
                        // The constructor arguments depend on the schema type: a DocumentSchema
                        // viewer gets the controller, schema, attribute and action profile, and an
                        // OperationRuleSet viewer also gets the document schemas as base schemas.
                        // Any other type gets no viewer.
                        if (aBaseDataSchema is DocumentSchema)
                            aResult = (UserControl)aAssembly.CreateInstance(aClassReference.ClassName, true, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new object[] { this, aBaseDataSchema, aObjectAttribute, aActionProfile }, null, null);
                        else if (aBaseDataSchema is OperationRuleSet)
                            aResult = (UserControl)aAssembly.CreateInstance(aClassReference.ClassName, true, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new object[] { this, aBaseDataSchema, aObjectAttribute, aActionProfile, someDocumentSchemas == null ? null : someDocumentSchemas.Cast<BaseDataSchema>().ToList() }, null, null);
                    }
                }
            }
            catch (Exception aException)
            {
                string aErrorMessage = aException.ToString();
            }

            // Covers every failure path alike: no mapping, a failed load, a failed construction,
            // or a schema of another type.
            if (aResult == null)
                ShowStatusMessage("Could not find a viewer for this document schema.", TaskResult.TaskResultKind.Error);

            return aResult;
        }


        /// <summary>
		/// Show the document format editor.
		/// </summary>
		/// <param name="aFormatSettings">The data format settings to editor.</param>
		public bool ShowEditor_FormatSettings(FormatSettings aFormatSettings, ObjectAttribute aObjectAttribute)
        {
            // Opens a modal format editor and returns true only if the window has an IsEchaped
            // property whose value is false.
            if (aFormatSettings != null)
            {
                Window aWindow = null;
                try
                {
                    string aDataClassKindCode = "";
                    ProjectManager.BusinessUniverse.GetBusinessObjectKind(aFormatSettings, out aDataClassKindCode);
                    raldelio.system.assembly.AssemblyHelper.ClassReference aClassReference = ProjectManager.BusinessUniverse.GetAssemblyReference(BusinessLibrary.BusinessObjectViewerKind.FormatSettingsViewer, aDataClassKindCode, "winForms");

                    // Unlike GetEditor_Schema, the assembly name is not checked for null before
                    // the DLL path is built.
                    Assembly aAssembly = Assembly.LoadFrom(ProjectManager.GetProjectLibraryFolder() + aClassReference.AssemblyName + ".dll");
                    if (aAssembly != null)
                    {
                        // The editor gets the main window as owner context, the format settings
                        // and the attribute's value when it is an InformationCarrier (null
                        // otherwise).
                        aWindow = (Window)aAssembly.CreateInstance(
                            aClassReference.ClassName,
                            true,
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null,
                            new object[] { this.MainWindow, aFormatSettings, aObjectAttribute.GetValue() as raldelio.data.information.InformationCarrier },
                            null,
                            null
                        );

                        if(aWindow != null)
                        {
                            // ShowDialog blocks until the editor closes, so IsEchaped is read
                            // after the user has finished.
                            aWindow.ShowDialog();

                            // A window without an IsEchaped property falls through to the false
                            // result below.
                            System.Reflection.PropertyInfo aPropertyInfo = aWindow.GetType().GetProperty("IsEchaped");
                            if (aPropertyInfo != null)
                                return !(bool)aPropertyInfo.GetValue(aWindow);
                        }
                    }
                }
                catch (Exception aException)
                {
                    string aErrorMessage = aException.ToString();
                }

                // Only a window that was never created shows the error message; a created window
                // without the property returns false silently.
                if (aWindow == null)
                    ShowStatusMessage("Could not find a viewer for this document format.", TaskResult.TaskResultKind.Error);

            }
            return false;
        }

        /// <summary>
        /// Show the documentFormat viewer..
        /// </summary>
        /// <param name="aObjectAttribute">The object attribute containing the report.</param>
        public bool OpenDocument(ObjectAttribute aObjectAttribute)
        {
		    if (aObjectAttribute != null)
		    {
				Window aWindow = null;
                try
                {
                    // The attribute's information kind name is used directly as the viewer kind
                    // code, with no call to GetBusinessObjectKind.
                    string aDataClassKindCode = aObjectAttribute.InformationKindUniqueName;
                    raldelio.system.assembly.AssemblyHelper.ClassReference aClassReference = ProjectManager.BusinessUniverse.GetAssemblyReference(BusinessLibrary.BusinessObjectViewerKind.DocumentSchemaViewer, aDataClassKindCode, "winForms");

                    Assembly aAssembly = Assembly.LoadFrom(ProjectManager.GetProjectLibraryFolder() + aClassReference.AssemblyName + ".dll");
                    if (aAssembly != null)
                    {
                        // The viewer gets the main window, the business universe and the attribute
                        // holding the report.
                        aWindow = (Window)aAssembly.CreateInstance(
                            aClassReference.ClassName,
                            true,
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null,
                            new object[] { this.MainWindow, ProjectManager.BusinessUniverse, aObjectAttribute },
                            null,
                            null
                        );

                        if (aWindow != null)
                        {
                            aWindow.ShowDialog();

                            // Returns the IsEchaped value itself, so true here is the opposite
                            // outcome from true in ShowEditor_FormatSettings.
                            System.Reflection.PropertyInfo aPropertyInfo = aWindow.GetType().GetProperty("IsEchaped");
                            if (aPropertyInfo != null)
                                return (bool)aPropertyInfo.GetValue(aWindow);
                        }
                    }
                }
                catch (Exception aException)
                {
                    string aErrorMessage = aException.ToString();
                }

                // Shown only when no viewer window could be created.
                if (aWindow == null)
                        ShowStatusMessage("Could not find a viewer for this report.", TaskResult.TaskResultKind.Error);

            }

			return false;
        }

        public virtual void ShowPanel_Forward()
        {

        }

        public virtual void ShowPanel_Back()
        {

        }

        public virtual void ShowPanel_Home(
            bool aIsKeepCurrentInHistory = false
        )
        {

        }

        /// <summary>
        /// Main navigation entry; UpdateInformationMessages and the section overload below call it.
        /// The body is empty here.
        /// </summary>
        public virtual void ShowPanel(
            string aPanelName,
            bool aIsNewRecordInHistory = true,
            bool aIsKeepCurrentInHistory = true,
            bool aIsInitializePanel = false,
            bool aIsAnchorPage = false,
            params object[] someObjects
        )
        {

        }

        public virtual void ShowPanel(
            VisitorNavigationSection aNavigationSection,
            bool aIsNewRecordInHistory = true,
            bool aIsKeepCurrentInHistory = true,
            bool aIsAnchorPage = false
        )
        {
            // Unpacks a navigation section into the name-based overload; a null section passes a
            // null name, no initialization and no objects.
            this.ShowPanel(aNavigationSection != null ? aNavigationSection.CompleteSectionName : null, aIsNewRecordInHistory, aIsKeepCurrentInHistory, aNavigationSection != null ? aNavigationSection.IsInitializeSection : false, aIsAnchorPage, aNavigationSection != null ? aNavigationSection.Objects : null);
        }

        public virtual void ShowPanelAndForgetMe(string aPanelName, bool aIsNewRecordInHistory = true, bool aIsInitializePanel = false, params object[] someObjects)
        {

        }

        public virtual void GoBackToAnchorPage(
            bool aIsInitialized = true
        )
        {

        }

        public virtual void ResetPanels(bool aIsInitialized = true, bool aIsHomePageKeptInHistory = false)
        {

        }

        /// <summary>
        /// Add a child user control.
        /// </summary>
        /// <param name="aUserControl">The user control to add.</param>
        public virtual bool AddSectionPanel(UserControl aUserControl)
        {
            bool aResult = false;
            // A panel is added only when it is non-null and no registered panel has the same name,
            // ignoring case; the return value reports whether it was added.
            if (aUserControl != null && !HasSectionPanel(aUserControl.Name))
            {
                aUserControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                aUserControl.VerticalAlignment = VerticalAlignment.Stretch;
                // New panels start collapsed, so they show only when something makes them visible.
                aUserControl.Visibility = Visibility.Collapsed;
                mySectionPanels.Add(aUserControl);

                aResult = true;
            }
            return aResult;
        }


        /// <summary>
        /// Remove a child user control.
        /// </summary>
        /// <param name="aUserControl">The user control to remove.</param>
        public virtual bool RemoveSectionPanel(UserControl aUserControl)
        {
            // Returns false when the control was not registered.
            return mySectionPanels.Remove(aUserControl);
        }

        /// <summary>
        /// Returns whether a section panel.
        /// </summary>
        /// <param name="aPanelName">The panel name to verify existence.</param>
        /// <returns>True if the panel exists.</returns>
        public bool HasSectionPanel(string aPanelName)
        {
            // A null name never matches, which also protects the ToLower call below.
            if (aPanelName == null)
                return false;
            return mySectionPanels.Any(e => e.Name != null && e.Name.ToLower() == aPanelName.ToLower());
        }


        /// <summary>
        /// Return a section panel.
        /// </summary>
        /// <param name="aPanelName">The panel name to return.</param>
        public UserControl GetSectionPanel(string aPanelName)
        {
            // Lookup is by lowercased name, so "Project_Home" and "project_home" return the same
            // panel; no match gives null.
            return HasSectionPanel(aPanelName) ? mySectionPanels.Where(e => e.Name != null && e.Name.ToLower() == aPanelName.ToLower()).FirstOrDefault() : null;
        }

        /// <summary>
        /// Update the information messages of the currently selected project.
        /// </summary>
        public void UpdateInformationMessages()
        {
            // The list is rebuilt from scratch, so it ends empty when no project or user project
            // is loaded.
            myInformationMessages = new List<AutomaticMessage>();
            if (SelectedProject != null)
            {
                if (SelectedProject.UserProject != null)
                {
                    if (SelectedProject.InformationMessages != null)
                    {
                        // Start-up window in calls: the call that sees IsProjectStartedUp resets
                        // the counter to 0, and later calls raise it up to 4. Counts 0, 1 and 2
                        // are start-up calls, count 3 is one only on the Project_Home section, and
                        // 4 never is.
                        int aStartTimeOut = 3;

                        if (ProjectManager.IsProjectStartedUp)
                        {
                            myProjectStartUpCounter = 0;
                        }
                        else
                        {
                            // The counter stops at aStartTimeOut + 1, so it cannot grow without
                            // limit.
                            if (myProjectStartUpCounter <= aStartTimeOut)
                            {
                                myProjectStartUpCounter = myProjectStartUpCounter + 1;
                            }
                        }

                        bool aIsAtStartUp = false;

                        // Example: on the third call after start-up the counter is 3, so messages
                        // are in start-up mode only if the current section is project_home,
                        // ignoring case.
                        if (myProjectStartUpCounter < aStartTimeOut || (myProjectStartUpCounter == aStartTimeOut && Navigation.CurrentNavigationSection != null && Navigation.CurrentNavigationSection.CompleteSectionName.ToLower() == "Project_Home".ToLower()))
                            aIsAtStartUp = true;
                        else
                            aIsAtStartUp = false;

                        Hashtable aParameters = new Hashtable();
                        // Conditions see the mode as the text "%true()" or "%false()" under the
                        // key "PROJECTSTARTUP".
                        aParameters.Add("ProjectStartup".ToUpper(), aIsAtStartUp == false ? "%false()" : "%true()");
                        foreach (AutomaticMessage aInformationMessage in SelectedProject.InformationMessages)
                        {
                            // A hideable message is skipped when the user project's
                            // "automaticMessages" option profile "default" holds isHidden_<message
                            // id> set to true.
                            if ((aInformationMessage.DisplayOption == AutomaticMessage.AutomaticMessage_DisplayOption.Hideable) && ((bool?)SelectedProject.UserProject.GetOptionProfileStatementWithName("automaticMessages").GetProfile("default").GetAttributeValue("isHidden_" + aInformationMessage.Id) == true))
                                continue;

                            TaskLog aConditionTaskLog = new TaskLog();
                            // A message with a condition is kept only when the evaluation returns
                            // exactly boolean true; null, false or any other value hides it.
                            if (aInformationMessage.DisplayCondition != null && !true.Equals(aInformationMessage.DisplayCondition.Evaluate(
                                    ProjectManager.ScriptInterpreter,
                                    ref aConditionTaskLog,
                                    aParameters)
                                )
                            )
                                continue;

                            myInformationMessages.Add(aInformationMessage);
                            // An automatically redirecting message opens its linked section at
                            // once: the URI is lowercased, "$" becomes "_" and "section#" is
                            // removed, so "Section#Project$Home" opens "project_home".
                            if (!String.IsNullOrEmpty(aInformationMessage.LinkUri) && aInformationMessage.IsAutomaticRedirection)
                            {
                                ShowPanel(
                                    aInformationMessage.LinkUri.ToLower().Replace("$", "_").Replace("section#", ""),
                                    aIsNewRecordInHistory: true,
                                    aIsKeepCurrentInHistory: true
                                );
                            }
                        }

                        // Clearing the flag after the messages are processed makes the next call
                        // start counting from 1.
                        if (ProjectManager.IsProjectStartedUp)
                        {
                            ProjectManager.IsProjectStartedUp = false;
                        }


                    }
                }
            }
        }

        #region Help and Square Links
        /// <summary>
        /// Returns the help file URL.
        /// </summary>
        /// <returns>The URL to the webpage with the desired help information.</returns>
        public virtual string GetHelpFilePath()
        {
            // Looks for the help file in the doc folder beside the executable's parent folder,
            // first in the user's culture and then in English, and returns null if neither exists.
            if (!string.IsNullOrEmpty(ProductInformation.HelpFileName))
            {
                string aFilePath = DirectoryPath + @"..\doc\" + ProductInformation.HelpFileName;
                // HelpFileName carries a {0} placeholder for the culture; for example
                // "guide_{0}.pdf" with culture "fr" gives "guide_fr.pdf".
                aFilePath = string.Format(aFilePath, UserPreferenceStatement.CurrentUICultureName);
                if (System.IO.File.Exists(aFilePath))
                    return aFilePath;
                else
                {
                    // English fallback, built the same way with "en".
                    aFilePath = DirectoryPath + @"..\doc\" + ProductInformation.HelpFileName;
                    aFilePath = string.Format(aFilePath, "en");
                    if (System.IO.File.Exists(aFilePath))
                        return aFilePath;
                    else
                        return null;
                }
            }
            else
                return null;
        }

        public virtual string GetHelpFilePath_Module()
        {
            // Same culture-then-English lookup as GetHelpFilePath, but under the current project's
            // module extension folder and with the module license's help file name; null without a
            // project or module license manager.
            if (ProjectManager.CurrentProject != null)
                if (ModuleLicenseManager != null)
                {
                    if (!string.IsNullOrEmpty(ModuleLicenseManager.ProductInformation.HelpFileName))
                    {
                        // The module help pattern set in GetModuleLicenseManager is
                        // "mbm_<name>_userguide_{0}.pdf", so culture "de" looks for
                        // "mbm_<name>_userguide_de.pdf" in the doc folder.
                        string aFilePath = ProjectManager.ExtensionRootFolder + "\\" + ProjectManager.CurrentProject.ModuleExtensionId + "\\doc\\" + ModuleLicenseManager.ProductInformation.HelpFileName;
                        aFilePath = string.Format(aFilePath, UserPreferenceStatement.CurrentUICultureName);
                        if (System.IO.File.Exists(aFilePath))
                            return aFilePath;
                        else
                        {
                            aFilePath = ProjectManager.ExtensionRootFolder + "\\" + ProjectManager.CurrentProject.ModuleExtensionId + "\\doc\\" + ModuleLicenseManager.ProductInformation.HelpFileName;
                            aFilePath = string.Format(aFilePath, "en");
                            if (System.IO.File.Exists(aFilePath))
                                return aFilePath;
                            else
                                return null;
                        }
                    }
                    else
                        return null;
                }
                else
                    return null;
            else
                return null;
        }
        /// <summary>
        /// Returns the error page URL.
        /// </summary>
        /// <returns>The URL to the webpage with error description information.</returns>
        public virtual string GetErrorPageFilePath(int aErrorCode)
        {
            // Builds the path without checking that the file exists; error code 404 with culture
            // "en" gives "..\doc\error_404_en.html" under the base directory.
            string aFilePath = DirectoryPath + @"..\doc\error_" + aErrorCode.ToString() + "_{0}.html";
            aFilePath = string.Format(aFilePath, UserPreferenceStatement.CurrentUICultureName);
            return aFilePath;
        }


        /// <summary>
        /// Show the give feedback web page.
        /// </summary>
        public virtual void ShowFeedBack()
        {
            if (LicenseManager != null)
            {
                if (!string.IsNullOrEmpty(ProductInformation.GiveFeedBackUrl))
                {

                    // The URL's {0} is replaced by the culture, and two query parameters are
                    // appended: omd1 is the lowercased product name with spaces as underscores,
                    // for example "sample_tool", and omd2 is the first two levels of the current
                    // section.
                    string aUrl = ProductInformation.GiveFeedBackUrl.Replace("{0}", UserPreferenceStatement.CurrentUICultureName) + "?";
                    aUrl = aUrl + "omd1=" + ProductInformation.Name.ToLower().Replace(" ", "_") + "&";
                    aUrl = aUrl + "omd2=" + GetCurrentNavigationSectionName(2).ToLower();
                    // The URL is handed to the shell, which opens it in the default browser.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(aUrl));
                }
            }
        }


        /// <summary>
        /// Show the technical support web page.
        /// </summary>
        public virtual void ShowTechnicalSupport()
        {
            if (LicenseManager != null)
            {
                // The guard reads the license manager's product information, while the URL below
                // is built from this controller's ProductInformation.
                if (!string.IsNullOrEmpty(LicenseManager.ProductInformation.TechnicalSupportUrl))
                {
                    string aUrl = ProductInformation.TechnicalSupportUrl.Replace("{0}", UserPreferenceStatement.CurrentUICultureName) + "?";
                    aUrl = aUrl + "omd1=" + ProductInformation.Name.ToLower().Replace(" ", "_") + "&";
                    aUrl = aUrl + "omd2=" + GetCurrentNavigationSectionName(2).ToLower();
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(aUrl));
                }
            }
        }


        /// <summary>
        /// Return the current navigation section name.
        /// </summary>
        /// <param name="aLevel">-1 full name.</param>
        /// <returns>The current navigation section name.</returns>
        public string GetCurrentNavigationSectionName(int aLevel = -1)
        {
            string aResult = "";
            VisitorNavigationSection aVisitorNavigationSection = Navigation.GetCurrentNavigationSection();
            if (aVisitorNavigationSection != null)
            {
                string aCompleteSectionName = aVisitorNavigationSection.CompleteSectionName;
                // A negative level returns the full name; otherwise the name is cut to its first
                // aLevel parts split on "_".
                if (aLevel > -1)
                {
                    string[] aCompleteSectionNames = aCompleteSectionName.Split('_');
                    // Names with aLevel parts or fewer are kept whole. For example,
                    // "Project_Settings_General" at level 2 gives "Project_Settings", while
                    // "Project_Home" at level 2 stays "Project_Home".
                    if (aCompleteSectionNames.Length > aLevel)
                    {
                        aCompleteSectionName = "";
                        // Level 0 on a non-empty name leaves an empty string because the loop
                        // never runs.
                        for (int aIndex = 0; aIndex < aLevel; aIndex++)
                            aCompleteSectionName = aCompleteSectionName + (aCompleteSectionName == "" ? "" : "_") + aCompleteSectionNames[aIndex];
                    }
                }
                aResult = aCompleteSectionName;
            }
            return aResult;
        }
        #endregion

        #region Task Messages Management

        /// <summary>
        /// Hook for showing a status line with an optional log; Initialize, GetEditor_Schema and
        /// the viewers call it. The body is empty here.
        /// </summary>
        public virtual void ShowStatusMessage(string aText, TaskResult.TaskResultKind aTaskResultKind, TaskLog aTaskLog = null)
        {
        }

        public virtual void ShowStatusMessage(string aText, TaskResult.TaskResultKind aTaskResultKind, string aTaskLogFilePath)
        {
        }

        public virtual void ShowLog(string aLogFilePath)
        {
        }

        public virtual void ShowLog(TaskLog aTaskLog)
        {

        }

        #endregion

        #region BPM Engine Management

        /// <summary>
        /// Clears order files and change the state of the associated engine instance.
        /// </summary>
        public void ClearEngineOrders()
        {
            // Order files are named "*_<instance>.ord" in the repository's runtime\bpmEngines
            // folder. Only files of this controller's engine instance are deleted, and nothing
            // happens without an engine.
            string aEngineAckFolder = GetRepositoryFolder() + @"runtime\bpmEngines\";
            if (myBpmEngine != null)
            {
                if (Directory.Exists(aEngineAckFolder))
                {
                    // Deletes the order files of the engine instance
                    foreach (string aFileName in Directory.GetFiles(aEngineAckFolder, "*_" + myBpmEngine.ApplicationInstanceName + ".ord"))
                        RepositoryConnectionManager_FileLocal.DeleteFile(aFileName);
                }
            }
        }

        /// <summary>
        /// Checks whether the BPM engine is accessible.
        /// </summary>
        /// <returns>True, if the engine is accessible.</returns>
        public TaskLog CheckEngine()
        {
            TaskLog aResult = new TaskLog();

            ApplicationOptionStatement aEngineDynamicOptionStatement;
            ObjectDetail aAckObjectDetail;

            bool aIsRunning = false;

            // The engine check runs only after the application has loaded, and only when the
            // "waveRunningMode" option is "external", ignoring case.
            if (ApplicationManager.IsLoadCompleted)
            {
                if (ApplicationManager.OptionStatement.GetAttributeStringValue("waveRunningMode").ToLower() == "external")
                {
                    aEngineDynamicOptionStatement = null;
                    aAckObjectDetail = null;
                    aIsRunning = false;
                    foreach (string aEngineInstanceName in GetEnginesInstanceNames())
                    {
                        GetEngineInformation(aEngineInstanceName, out aEngineDynamicOptionStatement, out aAckObjectDetail);
                        // The assignment inside the condition is intended: the loop stops at the
                        // first engine whose acknowledgement state reads as running, ignoring
                        // case. An engine without a readable acknowledgement is not running.
                        if (aIsRunning = aAckObjectDetail != null && aAckObjectDetail.GetAttributeStringValue("state").ToLower() == Task.TaskExecutionState.Pending.ToString().ToLower())
                            break;
                    }
                    // The warning is added directly to the application log; the log returned below
                    // has nothing added to it in this method.
                    if (!aIsRunning)
                        ApplicationManager.TaskLog.AddTaskWarning("No external engine running.", TaskResult.TaskResultCriticality.VeryHigh, "", "No external engine seem to be running.");
                }
            }
            return aResult;
        }


        /// <summary>
        /// Loads an engine's settings and acknowledgement files and marks the acknowledgement as
        /// stopped when the engine has not ticked within twice its check delay. Both outputs are
        /// null when the name is empty or either file fails to load.
        /// </summary>
        public void GetEngineInformation(string aInstanceName, out ApplicationOptionStatement aEngineDynamicOptionStatement, out ObjectDetail aAckObjectDetail)
        {
            int aCheckDelay_Hour = 0;
            int aCheckDelay_Minute = 0;
            int aCheckDelay_Second = 0;

            aEngineDynamicOptionStatement = null;
            aAckObjectDetail = null;

            if (!string.IsNullOrEmpty(aInstanceName))
            {
                string aSettingFilePath = GetRepositoryFolder() + @"settings\bpmEngines\" + aInstanceName + "_settings.xml";
                TaskLog aTaskLog = new TaskLog();
                // Settings come from settings\bpmEngines\<instance>_settings.xml and the
                // acknowledgement from runtime\bpmEngines\<instance>.ack, both under the
                // repository.
                aEngineDynamicOptionStatement = ApplicationOptionStatement.Load(aSettingFilePath, false, aTaskLog);
                string aAckFilePath = GetRepositoryFolder() + @"runtime\bpmEngines\" + aInstanceName + ".ack";
                aTaskLog = new TaskLog();
                aAckObjectDetail = ObjectDetail.Load(aAckFilePath, false, aTaskLog);
                if (aEngineDynamicOptionStatement != null && aAckObjectDetail != null)
                {

                    DateTime aEngineLastTickDate = new DateTime();
                    bool aTemp = false;

                    // Missing or non-numeric delay parts default to 0 hours, 1 minute and 0
                    // seconds.
                    string aTempString = aEngineDynamicOptionStatement.GetAttributeStringValue("CheckDelay_h");
                    aTemp = aTempString != "" && Int32.TryParse(aTempString, out aCheckDelay_Hour);
                    if (!aTemp)
                        aCheckDelay_Hour = 0;
                    aTempString = aEngineDynamicOptionStatement.GetAttributeStringValue("CheckDelay_m");
                    aTemp = aTempString != "" && Int32.TryParse(aTempString, out aCheckDelay_Minute);
                    if (!aTemp)
                        aCheckDelay_Minute = 1;
                    aTempString = aEngineDynamicOptionStatement.GetAttributeStringValue("CheckDelay_s");
                    aTemp = aTempString != "" && Int32.TryParse(aTempString, out aCheckDelay_Second);
                    if (!aTemp)
                        aCheckDelay_Second = 0;
                    // An all-zero delay would make any tick look stale, so it is replaced by one
                    // minute.
                    if (aCheckDelay_Hour == 0 && aCheckDelay_Minute == 0 && aCheckDelay_Second == 0)
                    {
                        aCheckDelay_Hour = 0;
                        aCheckDelay_Minute = 1;
                        aCheckDelay_Second = 0;
                    }

                    aTempString = aAckObjectDetail.GetAttributeStringValue("lastTickDate");
                    // A missing or unreadable last tick date becomes DateTime's default value,
                    // which is always far in the past, so the engine is then treated as stopped.
                    aTemp = aTempString != "" && DateTime.TryParse(aTempString, out aEngineLastTickDate);
                    if (!aTemp)
                        aEngineLastTickDate = new DateTime();

                    TimeSpan aEngineCheckTime = new TimeSpan(aCheckDelay_Hour, aCheckDelay_Minute, aCheckDelay_Second);
                    TimeSpan aEngineDelay = DateTime.Now.Subtract(aEngineLastTickDate);
                    // Example: a 1-minute check delay and a last tick 3 minutes ago give 3 - 2 = 1
                    // minute left over, which is positive, so the engine is stale; a tick 90
                    // seconds ago gives -30 seconds and the engine is not marked stale.
                    aEngineDelay = aEngineDelay.Subtract(new TimeSpan(aEngineCheckTime.Ticks * 2));
                    if (aEngineDelay.Ticks > 0)
                    {
                        // The state and status are changed only on the loaded object; this method
                        // does not write them back to the file.
                        aAckObjectDetail.AddAttribute("state", Task.TaskExecutionState.None, ObjectAttributeValueType.Text);
                        aAckObjectDetail.AddAttribute("status", Task.TaskExecutionStatus.Stopped_User, ObjectAttributeValueType.Text);
                    }
                }
            }
        }

        public List<string> GetEnginesInstanceNames()
        {
            List<string> aInstanceNames = new List<string>();
            string aSettingsFolderPath = GetRepositoryFolder() + @"settings\bpmEngines\";
            if (Directory.Exists(aSettingsFolderPath))
            {
                // Instance names are taken from the settings file names in the repository's
                // settings\bpmEngines folder.
                foreach (string aFilePath in Directory.GetFiles(aSettingsFolderPath, "*_settings.xml"))
                {
                    string aFileName = Path.GetFileName(aFilePath);
                    // The part before the last "_settings.xml" is lowercased, so
                    // "Main_settings.xml" gives "main".
                    aFileName = aFileName.Substring(0, aFileName.LastIndexOf("_settings.xml")).ToLower();
                    // The "[embedded]" settings file is not treated as an engine instance.
                    if (aFileName != "[embedded]")
                        aInstanceNames.Add(aFileName);
                }
            }
            return aInstanceNames;
        }

        #endregion

        /// <summary>
        /// Permissions granted to every visitor in Initialize; the base class returns none.
        /// </summary>
        public virtual List<ApplicationPermission> GetPermissions()
        {
            return new List<ApplicationPermission>();
        }

        public bool CheckProductValidity()
        {
            return CheckProductValidityWithLicense(myLicenseManager);
        }

        /// <summary>
        /// Same check as CheckProductValidity but on the module license, with the option of a "do
        /// not show again" choice in the warning.
        /// </summary>
        public bool CheckModuleValidity(bool aIsDoNotShowAgainOptionAllowed)
        {
            return CheckProductValidityWithLicense(ModuleLicenseManager, aIsDoNotShowAgainOptionAllowed);
        }


        /// <summary>
        /// Checks a license and drives the UI: it warns about trials, blocks or hides the main
        /// product, or asks for registration. The returned value is the license check's result,
        /// which is true for an active license or a running trial.
        /// </summary>
        private bool CheckProductValidityWithLicense(LicenseManager aLicenseManger, bool aIsDoNotShowAgainOptionAllowed = false)
        {
            bool aIsLicenceActive = false;

            if (aLicenseManger == null)
                return false;

            if (aLicenseManger != null)
            {
                TaskLog aTaskLog = new TaskLog(TaskLog.LogMode.Manual);
                // The out task log replaces the manual log created on the line above; its task
                // detail carries the IsActive, IsRemainingDayNumber and RemainingDayNumber values
                // read below.
                aIsLicenceActive = aLicenseManger.CheckProductValidity(out aTaskLog);
                if (aIsLicenceActive)
                {
                    // Missing detail attributes count as false.
                    bool aIsActive = (bool)(aTaskLog.Task.Detail.GetAttributeWithName("IsActive") == null ? false : aTaskLog.Task.Detail.GetAttributeWithName("IsActive").GetValue());
                    bool aIsRemainingDayNumber = (bool)(aTaskLog.Task.Detail.GetAttributeWithName("IsRemainingDayNumber") == null ? false : aTaskLog.Task.Detail.GetAttributeWithName("IsRemainingDayNumber").GetValue());
                    if (!aIsActive)
                    {
                        // A valid but inactive license with remaining days is a trial; one without
                        // remaining days needs registration.
                        if (aIsRemainingDayNumber)
                        {
                            // Only the main product stores its remaining days in the field; module
                            // days are read again from the log wherever they are needed.
                            if (aLicenseManger.ProductInformation.Kind != ProductInformation.ProductKind.Module)
                                myRemainingDayNumber = Int32.Parse(aTaskLog.Task.Detail.GetAttributeValue("RemainingDayNumber").ToString());

                            this.ShowLicenceInformation(true, aLicenseManger.ProductInformation.Kind == ProductInformation.ProductKind.Module);
                            // Warns when the days left are below the license's warning limit, or
                            // always when that limit is -1. Example: a limit of 7 with 5 days left
                            // warns, while 10 days left does not.
                            if (Int32.Parse(aTaskLog.Task.Detail.GetAttributeValue("RemainingDayNumber").ToString()) < aLicenseManger.LimitDayNumberForWarning || aLicenseManger.LimitDayNumberForWarning == -1)
                            {
                                bool aIsHideModuleReminder = false;
                                bool aIsSubValue;
                                // Module reminders are skipped when the user has hidden this
                                // module's id, or when no user project is open; reminders for the
                                // main product are never skipped.
                                if (aLicenseManger.ProductInformation.Kind == ProductInformation.ProductKind.Module)
                                {
                                    // An entry matches when the stored value, lowercased, equals
                                    // the product id as it stands.
                                    if (SelectedProject != null && SelectedProject.UserProject != null)
                                        aIsSubValue = UserPreferenceStatement != null && UserPreferenceStatement.HasAttributeWithName("hideModuleReminder") && UserPreferenceStatement.GetAttributeWithName("hideModuleReminder").Values.Any(e => e.ToLower() == aLicenseManger.ProductInformation.Id);
                                    else
                                        aIsSubValue = true;
                                }
                                else aIsSubValue = false;
                                if (!aIsSubValue)
                                {
                                    // The "do not show again" choice is offered only for modules
                                    // and only when the caller allows it; a warning limit of -1
                                    // passes -1 instead of the day count.
                                    aLicenseManger.ShowWarning(UserPreferenceStatement.CurrentUICultureName, aLicenseManger.ProductInformation.Kind == ProductInformation.ProductKind.Module & aIsDoNotShowAgainOptionAllowed, out aIsHideModuleReminder, aLicenseManger.LimitDayNumberForWarning == -1 ?  -1 : Int32.Parse(aTaskLog.Task.Detail.GetAttributeValue("RemainingDayNumber").ToString()));
                                    if(UserPreferenceStatement != null && aIsHideModuleReminder)
                                    {
                                        ObjectAttribute aObjectAttribute = UserPreferenceStatement.GetAttributeWithName("hideModuleReminder");
                                        if (aObjectAttribute == null)
                                        {
                                            // The preference is created as an unlimited value list
                                            // so that each hidden module id can be added to it.
                                            aObjectAttribute = UserPreferenceStatement.AddAttribute("hideModuleReminder", true, ObjectAttributeValueType.Text);
                                            aObjectAttribute.IsValueList = true;
                                            aObjectAttribute.MaxValueNumber = -1;
                                        }
                                        aObjectAttribute.AddValue(aLicenseManger.ProductInformation.Id);
                                        SaveUserPreferences();
                                    }
                                }
                            }
                            // A main product in trial is handed to BlockProduct after the warning;
                            // modules are not.
                            if (aLicenseManger.ProductInformation.Kind != ProductInformation.ProductKind.Module)
                                this.BlockProduct();
                        }
                        else
                        {
                            // Hiding the main window is limited to the main product, so a module
                            // registration keeps the application visible.
                            if (aLicenseManger.ProductInformation.Kind != ProductInformation.ProductKind.Module)
                                this.MainWindow.Visibility = Visibility.Hidden;
                            aLicenseManger.ShowRegistrationView();

                        }
                    }
                }
                else
                {
                    // A failed check takes the same registration path as an inactive license
                    // without remaining days.
                    if (aLicenseManger.ProductInformation.Kind != ProductInformation.ProductKind.Module)
                        this.MainWindow.Visibility = Visibility.Hidden;
                    aLicenseManger.ShowRegistrationView();
                }
            }


            return aIsLicenceActive;
        }

        /// <summary>
        /// Called for the main product while it runs a trial; the body is empty here.
        /// </summary>
        protected virtual void BlockProduct()
        {
        }

        /// <summary>
        /// Calls a public parameterless Refresh method on the control if it has one, so panels need
        /// no shared interface; a null control or one without the method is left alone.
        /// </summary>
        public void Refresh(System.Windows.Controls.Control aControl)
        {
            if (aControl != null)
            {
                System.Reflection.MethodInfo aMethod = aControl.GetType().GetMethod("Refresh", new System.Type[] { });
                if (aMethod != null)
                {

                    try
                    {
                        // Exceptions thrown by the control's Refresh are caught here and not
                        // passed to the caller.
                        aMethod.Invoke(aControl, null);
                    }
                    catch (Exception aException)
                    {
                        string aErrorMessage = aException.ToString();
                    }
                }
            }
        }


        #endregion
    }
}
