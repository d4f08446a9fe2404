using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.system.assembly;
using raldelio.system.tasks;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.classes.instances;
using cor_runtime_wdl.application.options;
using cor_runtime_wdl.application.system;
using cor_runtime_wdl.business.universe;

namespace cor_runtime_wdl.application
{
    /// <summary>
    /// An application running from its folder. Starting it loads, from that folder:
    ///   application_options.xml      its options (an ApplicationOptionStatement), repaired with
    ///                                the definition options it was given; optional
    ///   application_datamodules.xml  its data modules (002's DataModuleDictionary: the folders,
    ///                                "ECM_MAIN_RP", ..., and databases it works with)
    ///   lib\                         its business libraries (see RuntimeBusinessUniverse), into
    ///                                the business universe
    /// </summary>
    public class ApplicationManager
    {
        public const string OptionFileName = "application_options.xml";
        public const string DataModuleFileName = "application_datamodules.xml";
        public const string LibraryFolderName = "lib";

        protected string myAppFolderPath;
        protected string myRoamingAppFolderPath;
        protected RuntimeMode myRuntimeMode;
        protected ApplicationOptionStatement myDefinitionOptionStatement;
        protected List<InformationReferenceSourceKind> myDictionaryLoadingSources;

        private string myId;
        private string myApplicationInstanceName;
        private TaskLog myTaskLog;
        private ApplicationOptionStatement myOptionStatement;
        private DataModuleDictionary myDataModuleDictionary = new DataModuleDictionary();
        private RuntimeBusinessUniverse myBusinessUniverse = new RuntimeBusinessUniverse();
        private AppDomainPool myAppDomainPool = new AppDomainPool();
        private bool myIsLoadCompleted;

        /// <summary>
        /// aOptionStatement holds the definition options (the defaults every option file is
        /// repaired with); someDictionaryLoadingSources the sources the business libraries may be
        /// read from (all when null; only XmlFile is read here). The instance is named after
        /// aApplicationFileName, or the program's file.
        /// </summary>
        public ApplicationManager(string aAppFolderPath, RuntimeMode aRuntimeMode, ApplicationOptionStatement aOptionStatement = null, List<InformationReferenceSourceKind> someDictionaryLoadingSources = null, string aRoamingAppFolderPath = null, string aApplicationFileName = null)
        {
            myAppFolderPath = EndWithSeparator(aAppFolderPath ?? AppDomain.CurrentDomain.BaseDirectory);
            myRoamingAppFolderPath = String.IsNullOrEmpty(aRoamingAppFolderPath) ? myAppFolderPath : EndWithSeparator(aRoamingAppFolderPath);
            myRuntimeMode = aRuntimeMode;
            myDefinitionOptionStatement = aOptionStatement;
            myOptionStatement = aOptionStatement ?? new ApplicationOptionStatement();
            myDictionaryLoadingSources = someDictionaryLoadingSources;

            if (String.IsNullOrEmpty(aApplicationFileName))
            {
                Assembly lEntryAssembly = Assembly.GetEntryAssembly();
                aApplicationFileName = lEntryAssembly == null ? "application" : lEntryAssembly.GetName().Name;
            }
            myApplicationInstanceName = Path.GetFileNameWithoutExtension(aApplicationFileName);
            myId = myApplicationInstanceName;

            myTaskLog = new TaskLog(GetLogsFolderPath(), null, TaskLog.LogMode.Manual);
            myTaskLog.Task = new Task() { Name = myApplicationInstanceName };
        }

        public string Id
        {
            get { return myId; }
        }

        public string ApplicationInstanceName
        {
            get { return myApplicationInstanceName; }
        }

        public TaskLog TaskLog
        {
            get { return myTaskLog; }
        }

        public ApplicationOptionStatement OptionStatement
        {
            get { return myOptionStatement; }
        }

        public DataModuleDictionary DataModuleDictionary
        {
            get { return myDataModuleDictionary; }
        }

        public RuntimeBusinessUniverse BusinessUniverse
        {
            get { return myBusinessUniverse; }
        }

        public AppDomainPool AppDomainPool
        {
            get { return myAppDomainPool; }
        }

        /// <summary>
        /// True once a load ended without errors.
        /// </summary>
        public bool IsLoadCompleted
        {
            get { return myIsLoadCompleted; }
        }

        /// <summary>
        /// The folder the application's logs go to, under its roaming (user data) folder.
        /// </summary>
        public string GetLogsFolderPath()
        {
            return myRoamingAppFolderPath + "logs\\";
        }

        /// <summary>
        /// Loads the application; false when the load did not complete (the reasons are in the
        /// task log).
        /// </summary>
        public virtual bool Start()
        {
            myTaskLog.AddTaskResults(Load());
            return myIsLoadCompleted;
        }

        public virtual void Stop()
        {
        }

        /// <summary>
        /// Loads the options, the data modules and the business libraries.
        /// </summary>
        protected virtual TaskLog Load()
        {
            TaskLog lTaskLog = new TaskLog();
            myIsLoadCompleted = false;

            // options
            string lOptionFilePath = myAppFolderPath + OptionFileName;
            if (File.Exists(lOptionFilePath))
            {
                ApplicationOptionStatement lOptionStatement = ApplicationOptionStatement.Load(lOptionFilePath, false, lTaskLog);
                if (lOptionStatement != null)
                {
                    if (myDefinitionOptionStatement != null)
                    {
                        // the application's own values stay: every area but Values is repaired
                        lOptionStatement.Repair(myDefinitionOptionStatement, new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.Identification, ObjectAttribute.ObjectAttributeArea.Indexation,
                            ObjectAttribute.ObjectAttributeArea.Information, ObjectAttribute.ObjectAttributeArea.ValueContraints, ObjectAttribute.ObjectAttributeArea.View }, aTaskLog: lTaskLog);
                        if (String.IsNullOrEmpty(lOptionStatement.DefaultTheme))
                            lOptionStatement.DefaultTheme = myDefinitionOptionStatement.DefaultTheme;
                        if (String.IsNullOrEmpty(lOptionStatement.DefaultUICultureName))
                            lOptionStatement.DefaultUICultureName = myDefinitionOptionStatement.DefaultUICultureName;
                    }
                    myOptionStatement = lOptionStatement;
                }
            }

            // data modules
            string lDataModuleFilePath = myAppFolderPath + DataModuleFileName;
            if (File.Exists(lDataModuleFilePath))
            {
                DataModuleDictionary lDataModuleDictionary = DataModuleDictionary.Load(lDataModuleFilePath, lTaskLog);
                if (lDataModuleDictionary != null)
                    myDataModuleDictionary = lDataModuleDictionary;
            }
            else
            {
                lTaskLog.AddTaskError("Data module file not found.", TaskResult.TaskResultCriticality.VeryHigh, "", "Could not find the data module file '" + lDataModuleFilePath + "'.");
            }

            // business libraries
            if (myDictionaryLoadingSources == null || myDictionaryLoadingSources.Contains(InformationReferenceSourceKind.XmlFile))
                lTaskLog.AddTaskResults(myBusinessUniverse.LoadBusinessLibraries(myAppFolderPath + LibraryFolderName));

            myIsLoadCompleted = !lTaskLog.HasTaskErrorsOrExceptions();
            return lTaskLog;
        }

        private static string EndWithSeparator(string aFolderPath)
        {
            return aFolderPath.EndsWith("\\") || aFolderPath.EndsWith("/") ? aFolderPath : aFolderPath + "\\";
        }
    }
}
