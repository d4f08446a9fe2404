using raldelio.business.universe;
using raldelio.data.context;
using raldelio.data.strings;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.connectionKinds;
using pbl_bizLibSession_blb.classes.navigation;
using pbl_bizLibSession_blb.classes.selection;
using cor_runtime_wdl.application;
using System;

namespace pbl_bizLibSession_blb.classes
{
    /// <summary>
    /// Enables the management of session.
    /// </summary>
    public class SessionManager
    {
        #region Declarations

        /// <summary>
        /// Only read by GetCurrentTheme, and being private it is never reassigned here, so the base
        /// class always reports the theme "default".
        /// </summary>
        private string myId = "default";

        /// <summary>
        /// Built once in the constructor and also used to name the per-session log files written by
        /// LogIn and LogOut.
        /// </summary>
        private string myUniqueId;

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id
        {
            get
            {
                return myUniqueId;
            }
            // Changing the id after construction changes the log file name used by later LogIn and
            // LogOut calls.
            set
            {
                myUniqueId = value;
            }
        }

        /// <summary>
        /// The application represented by this session.
        /// </summary>
        private ApplicationManager myApplication;

        /// <summary>
        /// The application represented by this session.
        /// </summary>
        public ApplicationManager ApplicationManager
        {
            get
            {
                return myApplication;
            }
        }

        /// <summary>
        /// The navigation component.
        /// </summary>
        protected VisitorNavigation myNavigation;

        /// <summary>
        /// The root folder containing the session : saved preferences, selections, visitors.
        /// </summary>
        protected string myRuntimeRootFolder = "";

        /// <summary>
        /// Object managing the specific connections for database instances.
        /// </summary>
        private DynamicDbConnectionManager myDbConnectionManager;



        /// <summary>
        /// Gets the database connection manager.
        /// </summary>
        public DynamicDbConnectionManager DbConnectionManager
        {
            get { return myDbConnectionManager; }
        }

        /// <summary>
        /// Handle definitions and information from memory.
        /// </summary>
        private DataContext myMemoryBaseDefinitionEntry;

        /// <summary>
        /// Handle definitions and information from memory.
        /// </summary>
        public DataContext DataContext
        {
            get
            {
                return myMemoryBaseDefinitionEntry;
            }
            set
            {
                myMemoryBaseDefinitionEntry = value;
            }
        }

        /// <summary>
        /// Script interpreter used to run xml-based programs.
        /// </summary>
        private ScriptInterpreter myScriptInterpreter;

        /// <summary>
        /// The script interpreter used to run xml-based programs.
        /// </summary>
        public ScriptInterpreter ScriptInterpreter
        {
            get
            {
                return myScriptInterpreter;
            }
            set
            {
                myScriptInterpreter = value;
            }
        }

        /// <summary>
        /// The task log for the current user.
        /// </summary>
        protected TaskLog myTaskLog;

        /// <summary>
        /// The task log for the current user.
        /// </summary>
        public TaskLog TaskLog
        {
            get
            {
                return myTaskLog;
            }
        }

        /// <summary>
        /// Gets or sets the runtime folder path.
        /// </summary>
        public string RuntimeRootFolder 
        { 
            get
            {
                return myRuntimeRootFolder;
            }

            // Every value goes through StringHelper.GetEndedString with a backslash before it is
            // stored, including the null the constructor may pass.
            set
            { myRuntimeRootFolder = StringHelper.GetEndedString(value, "\\");
            }
        }

        protected string myTempLogUserPassword;

        /// <summary>
        /// Gets whether the session is logged or not.
        /// </summary>
        private bool myIsLogged=false;

        /// <summary>
        /// Gets whether the session is logged or not.
        /// </summary>
        public bool IsLogged
        { 
            get
            {
                return myIsLogged;
            }
            
            set
            {
                myIsLogged = value;
            }
        }

        /// <summary>
        /// The visitor provided while loggin in.
        /// </summary>
        private Visitor myLogVisitor;

        /// <summary>
        /// Gets the visitor provided while login in.
        /// </summary>
        public Visitor LogVisitor
        {
            get
            {
                return myLogVisitor;
            }
            set
            {
                myLogVisitor = value;
            }
        }

        /// <summary>
        /// The visitor in work.
        /// </summary>
        private Visitor myWorkingVisitor;

        /// <summary>
        /// Gets the visitor provided while in work.
        /// </summary>
        public Visitor CurrentVisitor
        { 
            get
            {
                return myWorkingVisitor;
            }
            set
            {
                myWorkingVisitor = value;
            }
        }

        /// <summary>
        /// The current UICulture  in use by the visitor.
        /// </summary>
        public string CurrentUICultureName
        {
            // The fallback order is the working visitor's preference, then the application
            // default, then an empty string when there is neither.
            get
            {
                if (myWorkingVisitor != null)
                {
                    return myWorkingVisitor.PreferenceStatement.CurrentUICultureName;
                }
                else if (myApplication != null)
                {
                    return myApplication.OptionStatement.DefaultUICultureName;
                }
                return "";
            }
        }


        /// <summary>
        /// Gets the navigation component.
        /// </summary>
        public VisitorNavigation Navigation
        {
            get { return myNavigation; }
        }


        #endregion

        #region Constructors

        public SessionManager(ApplicationManager aApplicationManager, string aRootFolder = null)
        {
            ////////////////
            /// references == ApplicationManager
            ////////////////
            myApplication = aApplicationManager;

            //////////////////
            /// root folder
            /// ///////////////
            RuntimeRootFolder = aRootFolder;
            // The folder is first set from the argument and only replaced when that is null or
            // empty and an application exists, preferring the "ptf_main_rp" instance path over the
            // logs folder.
            if (String.IsNullOrEmpty(aRootFolder) && aApplicationManager != null)
            {
                string lPtfMainRpPath = aApplicationManager.DataModuleDictionary.GetInstancePath("ptf_main_rp");

                // GetNoneInstancePath marks an instance without a path, which is why it is
                // compared here instead of checking for null.
                if (lPtfMainRpPath != cor_bizLibDatabase_blb.classes.instances.DataModuleDictionary.GetNoneInstancePath())
                {
                    // "runtime" is appended with no separator of its own; the setter then adds the
                    // trailing backslash.
                    RuntimeRootFolder = lPtfMainRpPath + "runtime";
                }
                else
                {
                    RuntimeRootFolder = aApplicationManager.GetLogsFolderPath() + "runtime";
                }
            }


            ////////////////////
            /// identifiers
            /// ////////////////
            myUniqueId = (myApplication == null ? "0" : myApplication.Id) + "_" + DateTime.Now.Ticks.ToString();

            //////////////////
            /// specific to applications
            /// ///////////////////////
            if (myApplication != null)
            {
                // Each session gets its own data context over the shared business universe.
                myMemoryBaseDefinitionEntry = new cor_runtime_wdl.data.context.RuntimeDataContext(myApplication.BusinessUniverse);

                // hash table added here, because it is application-related, not session related; could have a function to update the entries in the hasht table instead,
                // without starting a new session
                myMemoryBaseDefinitionEntry.AddSystemElement("DatabaseNames", myApplication.DataModuleDictionary.GetDatabaseNamesInHashTable());

                // The "session" business context that the session script words read the current visitor from.
                new pbl_bizLibSession_blb.context.DataContext_session(myMemoryBaseDefinitionEntry);

                // The interpreter is built on the data context filled just above and the
                // connection manager on the interpreter, so these steps must stay in this order.
                myScriptInterpreter = new ScriptInterpreter(myApplication.BusinessUniverse, myMemoryBaseDefinitionEntry);
                myScriptInterpreter.Load(null);

                myDbConnectionManager = new DynamicDbConnectionManager(ScriptInterpreter, myApplication.DataModuleDictionary);
            }
            else
            {
                // Without an application the data context, interpreter, connection manager and
                // navigation all stay null. LogOut clears the data context, so it needs a session
                // built with an application.
                return;
            }

            //////////////////
            /// session components
            /// ///////////////////////
            if (this.GetType() == typeof(SessionManager))
            {
                myNavigation = new VisitorNavigation(this);
            }
        }

        #endregion

        #region Public methods 

        /// <summary>
        /// Gets the application.
        /// </summary>
        public ApplicationManager GetApplicationManager()
        {
            return myApplication;
        }

        /// <summary>
        /// Gets the visitor provided while loggin in.
        /// </summary>
        public Visitor GetLogVisitor()
        {
            return myLogVisitor;
        }

        /// <summary>
        /// Gets the visitor in work.
        /// </summary>
        public Visitor GetCurrentVisitor()
        {
            return myWorkingVisitor;
        }

        /// <summary>
        /// Gets the current theme.
        /// </summary>
        public virtual string GetCurrentTheme()
        {
            return myId;
        }

        #endregion

        #region Save
        /// <summary>
        /// Saves.
        /// </summary>
        public TaskLog Save()
        {
            TaskLog lSavingTaskLog = new TaskLog();

            // The task log is null until the first LogIn or LogOut, so its own XML is skipped
            // before that.
            bool lIsXml = TaskLog != null;

            // to save the log
            if (lIsXml)
            {
                // The result of saving the task log is not added to the returned log; only
                // preferences and selection results are.
                TaskLog.SaveXml();
            }

            // to save the preferences
            lSavingTaskLog.AddTaskResults(SavePreferences());

            // to save the current selection
            lSavingTaskLog.AddTaskResults(SaveSelection());

            return lSavingTaskLog;
        }


        /// <summary>
        /// Saves the preferences.
        /// </summary>
        public TaskLog SavePreferences()
        {
            bool lIsPreferences = myWorkingVisitor != null;
            bool lIsRuntime = RuntimeRootFolder != null;
            bool lIsApp = myApplication != null;

            // When any condition fails an empty log is returned, so callers always get a non-null
            // result.
            if (lIsPreferences && lIsRuntime && lIsApp)
            {
                return myWorkingVisitor.PreferenceStatement.SaveXml(myWorkingVisitor.GetPreferenceFilePath());
            }
            return new TaskLog();
        }


        /// <summary>
        /// Saves the selections.
        /// </summary>
        public TaskLog SaveSelection()
        {
            bool lIsPreferences = myWorkingVisitor != null;
            bool lIsRuntime = RuntimeRootFolder != null;
            bool lIsApp = myApplication != null;

            if (lIsPreferences && lIsRuntime && lIsApp)
            {
                return myWorkingVisitor.SelectionStatement.Save(myWorkingVisitor.GetSelectionFilePath());
            }
            return new TaskLog();
        }

        #endregion

        #region Log in and log out

        /// <summary>
        /// Logs In.
        /// </summary>
        public virtual TaskLog LogIn(string aLogUserCompleteLogin, string aLogUserPassword = "", Visitor.UserKind aUserKind = Visitor.UserKind.Standard)
        {
            TaskLog lLoginResult = new TaskLog();

            // The password stays in memory until LogOut overwrites it with "#UNKNOWN".
            myTempLogUserPassword = aLogUserPassword;
            myIsLogged=true;

            myLogVisitor = new Visitor(this, aLogUserCompleteLogin, aLogUserPassword, aUserKind);

            // The working visitor must be set before the log file is configured, because the path
            // comes from that visitor's user folder.
            myWorkingVisitor = myLogVisitor;
            ((pbl_bizLibSession_blb.context.DataContext_session)myMemoryBaseDefinitionEntry.GetBusinessDataContext("session")).AddCurrentVisitor(myWorkingVisitor, raldelio.data.information.InformationPersistenceLevel.SessionPersistent);

            // lLoginResult is newly created and nothing is added to it before this check, so the
            // log is always created here.
            if (!lLoginResult.HasTaskErrorsOrExceptionsOrWarnings())
            {
                myTaskLog = new TaskLog();
                // The file name carries the session's unique id, so each session writes its own
                // file under the user's logs folder.
                myTaskLog.SetLogFile(myWorkingVisitor.GetUserFolderPath() + "logs", null, "log_" + myUniqueId + ".log");

                myTaskLog.Declare_ExecutionStart();
            }

            // Relies on myTaskLog having been assigned above.
            myTaskLog.AddTaskMessage("Logged as '" + aLogUserCompleteLogin + "'.", TaskResult.TaskResultCriticality.Low, "");

            return lLoginResult;
        }
        
        /// <summary>
        /// Logs out.
        /// </summary>
        public virtual void LogOut()
        {
            myTempLogUserPassword = "#UNKNOWN";

            myIsLogged = false;

            if (myTaskLog != null)
            {
                // Logged before the visitor is replaced so the departing user's id is recorded;
                // this needs a working visitor whenever a task log exists.
                myTaskLog.AddTaskMessage("Visitor (userID=" + myWorkingVisitor.UserId + ") logs out", TaskResult.TaskResultCriticality.Low, "");
            }

            // A public visitor with an empty login takes over, so CurrentVisitor and the culture
            // lookup still have a visitor after logging out.
            myLogVisitor = new Visitor(this, "", "", Visitor.UserKind.Public);
            myWorkingVisitor = myLogVisitor;

            myTaskLog = new TaskLog(TaskLog.LogMode.Manual);
            // The new log uses the public visitor's folder but the same unique id as the login
            // log.
            myTaskLog.SetLogFile(myWorkingVisitor.GetUserFolderPath() + "logs", null, "log_" + myUniqueId + ".log");

            // memory cleanup
            myMemoryBaseDefinitionEntry.Clear();
        }

        #endregion

        #region Settings modifications
        
        /// <summary>
        /// Changes the visitor's language, user interface culture.
        /// </summary>
        public virtual void ChangeUICulture(string aUICultureName)
        {
            // Compared against CurrentUICultureName, which may be the application default; when
            // the name is unchanged nothing is saved or logged.
            if (CurrentUICultureName != aUICultureName)
            {
                // Needs a working visitor and a task log, so LogIn or LogOut must have run first.
                myWorkingVisitor.PreferenceStatement.CurrentUICultureName = aUICultureName;

                // Preferences are written to disk at once; the returned task log is not checked.
                SavePreferences();

                myTaskLog.AddTaskMessage("Language changed to '" + aUICultureName + "'.", TaskResult.TaskResultCriticality.Low, "");
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Goes to a specfic specific section.
        /// </summary>
        public virtual void GoTo(string aSectionKeyName)
        {
            // Needs a task log, so LogIn or LogOut must have run first.
            myTaskLog.AddTaskMessage("Goes to section '" + aSectionKeyName + "'.", TaskResult.TaskResultCriticality.Low, "");
        }

        #endregion

        #region SessionLoadingMode

        public enum SessionLoadingMode { Synchronous, Asynchronous }

        #endregion

    }
}
