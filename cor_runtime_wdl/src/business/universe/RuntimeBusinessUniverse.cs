using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using raldelio.business.dictionaries;
using raldelio.business.entities;
using raldelio.business.libraries;
using raldelio.business.tasks;
using raldelio.business.universe;
using raldelio.data.connections;
using raldelio.data.information;
using raldelio.system.script;
using raldelio.system.tracking;

namespace cor_runtime_wdl.business.universe
{
    /// <summary>
    /// The business universe of a running application: the business libraries loaded from their
    /// folders into an application domain, and the business objects made from them.
    /// 
    /// A business library ships, in one folder:
    ///   NAME.library.xml          the library (001 BusinessLibrary: name, assemblyName, fileName)
    ///   NAME.tasks.xml            its tasks (001 BusinessTaskDictionary), optional
    ///   NAME.scripts.xml          its script words (001 ScriptDictionary), optional; a chained
    ///                             word's name is the path of unique names from the top word,
    ///                             joined by "->" (name="CurrentVisitor->Preference")
    ///   NAME.informationKinds.xml its information kinds and their formats (001 InformationKindDictionary), optional
    ///   NAME.connectionKinds.xml  its connection kinds (001 ConnectionKindDictionary), optional
    ///   NAME.metrics.xml          its business metrics (001 BusinessMetricsDictionary), optional
    /// and its assembly (fileName) there or where the application domain finds it.
    /// </summary>
    public class RuntimeBusinessUniverse : BusinessUniverse
    {
        public const string LibraryFileExtension = ".library.xml";

        /// <summary>
        /// The path that separates a chained script word's parents in its dictionary name.
        /// </summary>
        private const string ScriptWordPathSeparator = "->";

        public RuntimeBusinessUniverse(AppDomain aAppDomain = null)
        {
            myAppDomain = aAppDomain ?? AppDomain.CurrentDomain;
        }

        /// <summary>
        /// A new instance of the class the libraries give for this kind of business object and
        /// unique name; null when no library knows it. A business task is initialized from its
        /// library's dictionary task (inputs, outputs, names).
        /// </summary>
        public object CreateBusinessObjectInstance(BasicBusinessEntity aBasicBusinessEntity, string aUniqueName)
        {
            Type lType = GetBusinessObjectType(aBasicBusinessEntity, aUniqueName);
            object lInstance = lType == null ? null : Activator.CreateInstance(lType);
            if (lInstance is BusinessTask)
                ((BusinessTask)lInstance).Initialize(GetBusinessTaskWithUniqueName(aUniqueName));
            return lInstance;
        }

        /// <summary>
        /// Loads every library found in the folder and its subfolders into this universe; an
        /// unreadable library file, or a library whose assembly doesn't load, gives a warning.
        /// </summary>
        public TaskLog LoadBusinessLibraries(string aFolderPath)
        {
            TaskLog lTaskLog = new TaskLog();
            if (String.IsNullOrEmpty(aFolderPath) || !Directory.Exists(aFolderPath))
                return lTaskLog;
            foreach (string lFilePath in Directory.GetFiles(aFolderPath, "*" + LibraryFileExtension, SearchOption.AllDirectories).OrderBy(f => f))
            {
                try
                {
                    DynamicBusinessLibrary lLibrary = CreateBusinessLibrary(myAppDomain, lFilePath);
                    if (lLibrary == null)
                        lTaskLog.AddTaskWarning("Business library not loaded.", TaskResult.TaskResultCriticality.Medium, "", "The business library file '" + lFilePath + "' could not be read.");
                    else if (lLibrary.Assembly == null && !String.IsNullOrEmpty(lLibrary.AssemblyName))
                        lTaskLog.AddTaskWarning("Business library assembly not loaded.", TaskResult.TaskResultCriticality.Medium, "", "The assembly '" + lLibrary.AssemblyName + "' of the business library file '" + lFilePath + "' could not be loaded.");
                    AddLibrary(lLibrary);
                }
                catch (Exception e)
                {
                    lTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.High, "", "Loading the business library '" + lFilePath + "'.");
                }
            }
            return lTaskLog;
        }

        /// <summary>
        /// Builds the library that a library file (NAME.library.xml), or a folder holding one,
        /// declares: its assembly loaded into the domain and its dictionaries read. Null for any
        /// other file.
        /// </summary>
        public static DynamicBusinessLibrary CreateBusinessLibrary(AppDomain aAppDomain, string aPath)
        {
            if (String.IsNullOrEmpty(aPath))
                return null;
            if (Directory.Exists(aPath))
                aPath = Directory.GetFiles(aPath, "*" + LibraryFileExtension).OrderBy(f => f).FirstOrDefault();
            if (aPath == null || !aPath.EndsWith(LibraryFileExtension, StringComparison.OrdinalIgnoreCase) || !File.Exists(aPath))
                return null;

            BusinessLibrary lDefinition = Read<BusinessLibrary>(aPath);
            if (lDefinition == null)
                return null;
            string lFolderPath = Path.GetDirectoryName(Path.GetFullPath(aPath));
            string lPrefix = Path.Combine(lFolderPath, Path.GetFileName(aPath).Substring(0, Path.GetFileName(aPath).Length - LibraryFileExtension.Length));

            RuntimeBusinessLibrary lLibrary = new RuntimeBusinessLibrary(lDefinition, lFolderPath);
            lLibrary.Assembly = LoadAssembly(aAppDomain ?? AppDomain.CurrentDomain, lDefinition, lFolderPath);
            lLibrary.Fill(
                Read<BusinessTaskDictionary>(lPrefix + ".tasks.xml"),
                Read<ScriptDictionary>(lPrefix + ".scripts.xml"),
                Read<raldelio.business.dictionaries.InformationKindDictionary>(lPrefix + ".informationKinds.xml"),
                Read<ConnectionKindDictionary>(lPrefix + ".connectionKinds.xml"),
                Read<BusinessMetricsDictionary>(lPrefix + ".metrics.xml"));
            return lLibrary;
        }

        /// <summary>
        /// The library's assembly: the one the domain already holds under its name, else its file
        /// in the library folder, else what the domain finds under its name; null when none loads.
        /// </summary>
        private static Assembly LoadAssembly(AppDomain aAppDomain, BusinessLibrary aDefinition, string aFolderPath)
        {
            if (String.IsNullOrEmpty(aDefinition.AssemblyName))
                return null;
            Assembly lAssembly = aAppDomain.GetAssemblies().FirstOrDefault(a => String.Equals(a.GetName().Name, aDefinition.AssemblyName, StringComparison.OrdinalIgnoreCase));
            if (lAssembly != null)
                return lAssembly;
            try
            {
                string lFilePath = String.IsNullOrEmpty(aDefinition.FileName) ? null : Path.Combine(aFolderPath, aDefinition.FileName);
                if (lFilePath != null && File.Exists(lFilePath))
                {
                    if (aAppDomain == AppDomain.CurrentDomain)
                        return Assembly.LoadFrom(lFilePath);
                    return aAppDomain.Load(AssemblyName.GetAssemblyName(lFilePath));
                }
                return aAppDomain.Load(aDefinition.AssemblyName);
            }
            catch
            {
                return null;
            }
        }

        private static T Read<T>(string aFilePath) where T : class
        {
            if (!File.Exists(aFilePath))
                return null;
            try
            {
                using (StreamReader lReader = new StreamReader(aFilePath))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(XmlReader.Create(lReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A library filled from its dictionary files.
        /// </summary>
        [Serializable]
        private class RuntimeBusinessLibrary : DynamicBusinessLibrary
        {
            public RuntimeBusinessLibrary(BusinessLibrary aBusinessLibrary, string aLibFolderPath) : base(aBusinessLibrary, aLibFolderPath)
            {
            }

            public void Fill(BusinessTaskDictionary aTasks, ScriptDictionary aScripts, raldelio.business.dictionaries.InformationKindDictionary aInformationKinds, ConnectionKindDictionary aConnectionKinds, BusinessMetricsDictionary aMetrics)
            {
                if (aTasks != null)
                {
                    foreach (raldelio.business.tasks.BusinessTask lTask in aTasks.Tasks)
                    {
                        if (String.IsNullOrEmpty(lTask.BusinessLibraryName))
                            lTask.BusinessLibraryName = Name;
                        myBusinessTasks.Add(lTask);
                    }
                }
                // Unique and library names are not written to the dictionaries: they are restored
                // here, "<library>$<kind>" and "<library>$<kind>$<format>".
                if (aInformationKinds != null)
                {
                    foreach (InformationKind lKind in aInformationKinds.InformationKinds)
                    {
                        lKind.BusinessLibraryName = Name;
                        lKind.UniqueName = Name + "$" + lKind.Name;
                        foreach (InformationFormat lFormat in lKind.Formats)
                        {
                            lFormat.BusinessLibraryName = Name;
                            lFormat.UniqueName = lKind.UniqueName + "$" + lFormat.Name;
                        }
                    }
                    myInformationKinds.AddRange(aInformationKinds.InformationKinds);
                }
                if (aConnectionKinds != null)
                {
                    foreach (ConnectionKind lConnectionKind in aConnectionKinds.ConnectionKinds)
                    {
                        lConnectionKind.BusinessLibraryName = Name;
                        lConnectionKind.UniqueName = Name + "$" + lConnectionKind.Name;
                    }
                    myConnectionKinds.AddRange(aConnectionKinds.ConnectionKinds);
                }
                if (aMetrics != null)
                {
                    foreach (raldelio.business.metrics.BusinessMetrics lMetrics in aMetrics.BusinessMetrics)
                    {
                        lMetrics.BusinessLibraryName = Name;
                        lMetrics.UniqueName = Name + "$" + lMetrics.Name;
                    }
                    myBusinessMetrics.AddRange(aMetrics.BusinessMetrics);
                }
                if (aScripts != null)
                    AddScriptWords(aScripts.ScriptWords);
            }

            /// <summary>
            /// Top words go to the library; a chained word goes under the word its name's path
            /// leads to (parents first, whatever the order in the file). A word whose parent is
            /// not declared is left out.
            /// </summary>
            private void AddScriptWords(List<ScriptWord> someScriptWords)
            {
                Dictionary<string, DynamicScriptWord> lWordsByPath = new Dictionary<string, DynamicScriptWord>(StringComparer.OrdinalIgnoreCase);
                foreach (ScriptWord lScriptWord in someScriptWords.OrderBy(w => GetPathDepth(w.Name)))
                {
                    DynamicScriptWord lWord = new DynamicScriptWord(lScriptWord) { DictionaryScriptWord = lScriptWord };
                    if (String.IsNullOrEmpty(lWord.BusinessLibraryName))
                        lWord.BusinessLibraryName = Name;
                    string lPath = lScriptWord.Name ?? "";
                    int lSeparatorIndex = lPath.LastIndexOf(ScriptWordPathSeparator, StringComparison.Ordinal);
                    Dictionary<DynamicScriptWordKey, DynamicScriptWord> lSiblings = myScriptWords;
                    if (lSeparatorIndex >= 0)
                    {
                        DynamicScriptWord lParent;
                        if (!lWordsByPath.TryGetValue(lPath.Substring(0, lSeparatorIndex).Trim(), out lParent))
                            continue;
                        lWord.ParentScriptWord = lParent;
                        lSiblings = lParent.SubScriptWords;
                    }
                    else
                    {
                        lPath = lWord.UniqueName;
                    }
                    DynamicScriptWordKey lKey = new DynamicScriptWordKey() { Name = lWord.UniqueName, Id = lWord.UniqueName };
                    if (lSiblings.ContainsKey(lKey))
                        continue;
                    lSiblings.Add(lKey, lWord);
                    lWordsByPath[lPath.Trim()] = lWord;
                }
            }

            private static int GetPathDepth(string aName)
            {
                return String.IsNullOrEmpty(aName) ? 0 : aName.Split(new[] { ScriptWordPathSeparator }, StringSplitOptions.None).Length;
            }
        }
    }
}
