#region NameSpaceReferences

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using raldelio.data.objects;
using raldelio.system.tasks;

#endregion

namespace raldelio.system.tracking
{
    /// <summary>
    /// The Task Log is the core of the Tasking System, and is the common object that is exchanged 
    /// amongst Tasks and Applications, and is used to track and log information in a generic manner,
    /// regardless of the type of Task or Application that is using it.
    /// </summary>
    [XmlType("TaskLog", Namespace="http://www.w3.org/2001/galdevio.xsd")]
    [XmlRoot(ElementName="taskLog", Namespace="http://www.w3.org/2001/galdevio.xsd", IsNullable=false)]
    [Serializable()]
    public class TaskLog : MarshalByRefObject
    {

        #region General Options

        /// <summary>
        /// Lit du journal de tâches parent.
        /// </summary>

        [NonSerialized()]
        private TaskLog myParentTaskLog;

        /// <summary>
        /// Lit le niveau du journal de tâches actuel.
        /// </summary>

        private int myLevel;

        /// <summary>
        /// Enumère les types de tâches de journalisation possibles.
        /// </summary>

        [Serializable()]
        [XmlType("LogMode", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
        public enum LogMode
        {
            /// <summary>
            /// Indique que le fichier XML sera enregistré à partir du code.
            /// </summary>
            Manual = 0,

            /// <summary>
            /// Indique que le fichier texte sera alimenté dynamiquement.
            /// </summary>
            Snap = 1,

            /// <summary>
            /// Indique que le fichier XML sera enregistré dynamiquement.
            /// </summary>
            XmlDynamic = 2,

            /// <summary>
            /// Indique que le fichier texte et le fichier XML seront enregistrés dynamiquement.
            /// </summary>
            SnapAndXmlDynamic = 3

        }                                      // Enumère les types de tâches de journalisation possibles.

        /// <summary>
        /// Lit Le mode de journalisation.
        /// </summary>
        private LogMode myLogMode = LogMode.Manual;



        #endregion General Options
        #region File Options

        /// <summary>
        /// Lit le chemin du dossier de journalisation.
        /// </summary>


        private string myLogFolderPath = "";



        /// <summary>
        /// Lit le nom du fichier texte de journalisation.
        /// </summary>


        private string myTextLogFileName = "";



        /// <summary>
        /// Lit le nom du fichier XML de journalisation.
        /// </summary>


        private string myXmlLogFileName = "";



        #endregion File Options
        #region Many Properties

        /// <summary>
        /// Lit l’Id.
        /// </summary>
        /// <returns> L’Id. </returns>

        [XmlAttribute("id")]
        public string Id
        {
            get;
            set;
        } = "";
    
        /// <summary>
        /// Lit la date de création.
        /// </summary>
        /// <returns> La Date. </returns>
        [XmlAttribute("date")]
        public string Date
        {
            get;
            set;
        } = "";
    
        /// <summary>
        /// Lit le préfixe d'impression textuel.
        /// </summary>

        private string myTextPreffix = "";

        /// <summary>
        /// Lit le nom de l’Instance du Module dónt cette tâche fait partie.
        /// </summary>


        private string myInstanceName = "";



        /// <summary>
        /// Lit le nom de l’Instance de l’Application dónt cette tâche fait partie.
        /// </summary>

        private string myApplicationInstanceName = "";



        /// <summary>
        /// Lit la définition de la Tâche (immuable par processus).
        /// </summary>


        private Task myTask = new Task();



        /// <summary>
        /// Lit le niveau du journal.
        /// </summary>
        /// <returns> Le niveau du journal. </returns>

        [XmlElement("level")]
        public int Level
        {
            get { return myLevel; }
            set { myLevel = value; }
        }
    
        /// <summary>
        /// Lit le mode de journalisation.
        /// </summary>
        /// <returns> Le mode de journalisation. </returns>

        [XmlElement("mode")]
        public LogMode Mode
        {
            get { return myLogMode; }
            set { myLogMode = value; }
        }
    
        /// <summary>
        /// Lit le chemin du dossier de journalisation.
        /// </summary>
        /// <returns> Le chemin du dossier de journalisation. </returns>

        [XmlElement("logFolderPath")]
        public string LogFolderPath
        {
            get { return myLogFolderPath; }
            set { myLogFolderPath = value; }
        }
    
        /// <summary>
        /// Lit le nom du fichier texte de journalisation.
        /// </summary>
        /// <returns> Le nom du fichier texte de journalisation. </returns>

        [XmlElement("textLogFileName")]
        public string TextLogFileName
        {
            get { return myTextLogFileName; }
            set { myTextLogFileName = value; }
        }
    
        /// <summary>
        /// Lit le nom du fichier XML de journalisation.
        /// </summary>
        /// <returns> Le nom du fichier XML de journalisation. </returns>

        [XmlElement("xmlLogFileName")]
        public string XmlLogFileName
        {
            get { return myXmlLogFileName; }
            set { myXmlLogFileName = value; }
        }

        /// <summary>
        /// Lit le nom de l’Instance du Module dónt cette Tâche fait partie.
        /// </summary>
        /// <returns> Le nom de l’Instance du Module dónt cette Tâche fait partie. </returns>

        [XmlElement("instanceName")]
        public string InstanceName
        {
            get { return myInstanceName; }
            set { myInstanceName = value; }
        }
    
        /// <summary>
        /// Lit le nom de l’Instance de l’Application dónt cette Tâche fait partie.
        /// </summary>
        /// <returns> Le nom de l’Instance de l’Application dónt cette Tâche fait partie. </returns>

        [XmlElement("applicationInstanceName")]
        public string ApplicationInstanceName
        {
            get { return myApplicationInstanceName; }
            set { myApplicationInstanceName = value; }
        }
    
        /// <summary>
        /// Lit la défintion de la Tâche (immuable par processus).
        /// </summary>
        /// <returns> La défintion de la Tâche (immuable par processus). </returns>

        [XmlElement("task")]
        public Task Task
        {
            get { return myTask; }
            set { myTask = value; }
        }
    
        /// <summary>
        /// Lit l’Index de progression de l’execution.
        /// </summary>

        private float myExecutionProgressIndex = 0f;

        /// <summary>
        /// Lit l’Index maximum de progression de l’execution.
        /// </summary>

        private float myExecutionProgressMax = 1f;



        /// <summary>
        /// Lit l’état d’exécution, affecté à la Tâche.
        /// </summary>

        private Task.TaskExecutionStatus myExecutionStatus;



        /// <summary>
        /// Lit l’état d’execution.
        /// </summary>

        private Task.TaskExecutionState myExecutionState;
        /// <summary>
        /// Lit l’état d’exécution customisé.
        /// </summary>

        private string myExecutionCustomStatus = "";



        /// <summary>
        /// Lit la date de commencement d’exécution.
        /// </summary>

        private string myExecutionStartDate = "";



        /// <summary>
        /// Lit la date de redémarrage de l’exécution.
        /// </summary>

        private string myExecutionRestartDate = "";



        /// <summary>
        /// Lit la date de fin d’exécution.
        /// </summary>

        private string myExecutionEndDate = "";



        /// <summary>
        /// Lit la durée d’exécution.
        /// </summary>

        private string myExecutionDuration = "";


        /// <summary>
        /// Lit du niveau de résultat d’exécution.
        /// </summary>

        private int myExecutionResultLevel;
        
        /// <summary>
        /// Lit l’Index de progression de l’execution.
        /// </summary>
        /// <returns> L’Index de progression de l’execution. </returns>

        [XmlElement("execution.progressIndex")]
        public float ExecutionProgressIndex
        {
            get { return myExecutionProgressIndex; }
            set { myExecutionProgressIndex = value; }
        }
    
        /// <summary>
        /// Lit l’Index maximum de progression de l’execution.
        /// </summary>
        /// <returns> L’Index maximum de progression de l’execution. </returns>

        [XmlElement("execution.progressMax")]
        public float ExecutionProgressMax
        {
            get { return myExecutionProgressMax; }
            set { myExecutionProgressMax = value; }
        }
    
        /// <summary>
        /// Lit l’état d’exécution, affecté à la Tâche.
        /// </summary>
        /// <returns> L’état d’exécution, affecté à la Tâche. </returns>

        [XmlElement("execution.status")]
        public Task.TaskExecutionStatus ExecutionStatus
        {
            get { return myExecutionStatus; }
            set { myExecutionStatus = value; }
        }
    
        /// <summary>
        /// Lit l’état d’execution.
        /// </summary>
        /// <returns> L’état d’execution. </returns>

        [XmlElement("execution.state")]
        public Task.TaskExecutionState ExecutionState
        {
            get { return myExecutionState; }
            set { myExecutionState = value; }
        }
    
        /// <summary>
        /// Lit l’état d’exécution customisé.
        /// </summary>
        /// <returns> L’état d’exécution customisé. </returns>

        [XmlElement("execution.customStatus")]
        public string ExecutionCustomStatus
        {
            get { return myExecutionCustomStatus; }
            set { myExecutionCustomStatus = value; }
        }
    
        /// <summary>
        /// Lit la date de commencement d’exécution.
        /// </summary>
        /// <returns> La date de commencement d’exécution. </returns>

        [XmlElement("execution.startDate")]
        public string ExecutionStartDate
        {
            get { return myExecutionStartDate; }
            set { myExecutionStartDate = value; }
        }
    
        /// <summary>
        /// Lit la date de redémarrage de l’exécution.
        /// </summary>
        /// <returns> La date de redémarrage de l’exécution. </returns>

        [XmlElement("execution.reStartDate")]
        public string ExecutionRestartDate
        {
            get { return myExecutionRestartDate; }
            set { myExecutionRestartDate = value; }
        }
    
        /// <summary>
        /// Lit la date de fin d’exécution.
        /// </summary>
        /// <returns> La date de fin d’exécution. </returns>

        [XmlElement("execution.endDate")]
        public string ExecutionEndDate
        {
            get { return myExecutionEndDate; }
            set { myExecutionEndDate = value; }
        }
    
        /// <summary>
        /// Lit la durée d’exécution.
        /// </summary>
        /// <returns> La durée d’exécution. </returns>

        [XmlElement("execution.duration")]
        public string ExecutionDuration
        {
            get
            {
                DateTime lStartDate;
                // The stored duration is kept only so the setter can be used on reload; the getter
                // always recomputes it from the start and end dates and ignores that stored value.
                bool lIsStartDateRead = DateTime.TryParseExact(myExecutionStartDate, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture,
                     DateTimeStyles.None, out lStartDate);
                DateTime lEndDate;
                // Both dates must match "yyyy-MM-dd HH:mm:ss.fff" exactly in the invariant
                // culture, or the result is an empty string. For example, a start at 10:00:00.000
                // and an end at 10:01:30.500 give "00:01:30.5000000".
                if (lIsStartDateRead && DateTime.TryParseExact(myExecutionEndDate, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture,
                     DateTimeStyles.None, out lEndDate))
                {
                    // A restart does not move the start date, so the duration runs from the first
                    // start. It goes negative if the end date is earlier than the start date.
                    TimeSpan lDuration = lEndDate.Subtract(lStartDate);
                    return lDuration.ToString();
                }
                return "";
            }
            set { myExecutionDuration = value; }
        }

        /// <summary>
        /// Lit le niveau de résultat d’exécution.
        /// </summary>
        /// <returns> Le niveau de résultat d’exécution. </returns>

        [XmlElement("execution.resultLevel")]
        public int ExecutionResultLevel
        {
            get { return myExecutionResultLevel; }
            set { myExecutionResultLevel = value; }
        }

        /// <summary>
        /// Lit la liste des Journaux des Tâches enfants.
        /// </summary>

        private List<TaskLog> myChildTaskLogs = new List<TaskLog>();

        /// <summary>
        /// La liste des Journaux 
        /// </summary>
        /// <value>
        /// La liste des Journaux.
        /// </value>
        [XmlArray("child.taskLogs")]
        [XmlArrayItem("taskLog")]
        public List<TaskLog> ChildTaskLogs
        {
            get
            {
                // Lazy creation guards against a null list after deserialization, since the
                // collection has no setter.
                if (myChildTaskLogs == null) { myChildTaskLogs = new List<TaskLog>(); }
                return myChildTaskLogs;
            }
        }

        /// <summary>
        /// Lit la liste des Résultats de Tâche.
        /// </summary>

        [NonSerialized()]
        private List<TaskResult> myTaskResults = new List<TaskResult>();


        /// <summary>
        /// Lit la liste des Journaux des Erreurs de Tâches.
        /// </summary>

        private List<TaskResult> myTaskErrors = new List<TaskResult>();



        /// <summary>
        /// Lit la liste des Journaux des Avertissements de Tâches.
        /// </summary>

        private List<TaskResult> myTaskWarnings = new List<TaskResult>();



        /// <summary>
        /// Lit la liste des Journaux des Messages de Tâches.
        /// </summary>

        private List<TaskResult> myTaskMessages = new List<TaskResult>();



        /// <summary>
        /// Lit la liste des Journaux des exceptions de Tâches.
        /// </summary>

        private List<TaskResult> myTaskExceptions = new List<TaskResult>();



        /// <summary>
        /// Lit la liste des Journaux des Evénements de Tâches.
        /// </summary>

        private List<TaskResult> myTaskEvents = new List<TaskResult>();



        /// <summary>
        /// Lit la liste des Journaux des points de contrôle de Tâches.
        /// </summary>

        private List<TaskResult> myTaskCheckpoints = new List<TaskResult>();
        

        /// <summary>
        /// Lit la liste des attributes à consigner dans le rapport textuel.
        /// </summary>

        private List<string> myReportAttributeNames = new List<string>();
        
        /// <summary>
        /// Lit la liste des Résultats de Tâche.
        /// </summary>
        /// <returns> La liste des Résultats de Tâche. </returns>

        [XmlArray("taskResults")]
        [XmlArrayItem("taskResult")]
        public List<TaskResult> TaskResults
        {
            get
            {
                if (myTaskResults == null) { myTaskResults = new List<TaskResult>(); }
                return myTaskResults;
            }
        }
        


        /// <summary>
        /// La liste des résultats de tâches de type Erreur.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Erreur.
        /// </value>
        [XmlIgnore()]
        public List<TaskResult> TaskErrors
        {
            get
            {
                if (myTaskErrors == null) { myTaskErrors = new List<TaskResult>(); }
                return myTaskErrors;
            }
        }
    
        /// <summary>
        /// La liste des résultats de tâches de type Avertissement.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Avertissement.
        /// </value>
        [XmlIgnore]
        public List<TaskResult> TaskWarnings
        {
            get
            {
                if (myTaskWarnings == null) { myTaskWarnings = new List<TaskResult>(); }
                return myTaskWarnings;
            }
        }
    
        /// <summary>
        /// La liste des résultats de tâches de type Message.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Message.
        /// </value>
        [XmlIgnore]
        public List<TaskResult> TaskMessages
        {
            get
            {
                if (myTaskMessages == null) { myTaskMessages = new List<TaskResult>(); }
                return myTaskMessages;
            }
        }
    
        /// <summary>
        /// La liste des résultats de tâches de type Exception.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Exception.
        /// </value>
        [XmlIgnore]
        public List<TaskResult> TaskExceptions
        {
            get
            {
                if (myTaskExceptions == null) { myTaskExceptions = new List<TaskResult>(); }
                return myTaskExceptions;
            }
        }
    
        /// <summary>
        /// La liste des résultats de tâches de type Evénement.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Evénement.
        /// </value>
        [XmlIgnore]
        public List<TaskResult> TaskEvents
        {
            get
            {
                if (myTaskEvents == null) { myTaskEvents = new List<TaskResult>(); }
                return myTaskEvents;
            }
        }
    
        /// <summary>
        /// La liste des résultats de tâches de type Point de contrôle.
        /// </summary>
        /// <value>
        /// La liste des résultats de tâches de type Point de contrôle.
        /// </value>
        [XmlIgnore]
        public List<TaskResult> TaskCheckpoints
        {
            get
            {
                if (myTaskCheckpoints == null) { myTaskCheckpoints = new List<TaskResult>(); }
                return myTaskCheckpoints;
            }
        }




        /// <summary>
        /// Lit la liste des attributes à consigner dans le rapport textuel.
        /// </summary>
        /// <returns> La liste des attributes à consigner dans le rapport textuel. </returns>

        [XmlElement("reportAttributeNames")]
        public List<string> ReportAttributeNames
        {
            get { return myReportAttributeNames; }
            set { myReportAttributeNames = value; }
        }

        #endregion Many Properties
        #region Constructors

        /// <summary>
        /// Constructeur sans paramètre d'un Journal de Tâche.
        /// </summary>
        public TaskLog()
        {
            // The parameterless constructor is the one XmlSerializer uses. It gives a fresh GUID
            // Id and creation date, which deserialization then overwrites from the file.
            Id = BaseObject.NewGuid();
            Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }



        /// <summary>
        /// Constructeur d'un Journal de Tâche avec first-level parameters.
        /// </summary>
        /// <param name="aLogMode"> Le Mode de journalisation. </param>
        public TaskLog(LogMode aLogMode) : this()
        {
            // A root log at level 0 with no parent, so its prefix is just "task.log(<Id>)".
            myLogMode = aLogMode;
            myLevel = 0;
            myTextPreffix = GetTextPreffix();
        }



        /// <summary>
        /// Constructeur d'un Journal de Tâche avec aParentTaskLog et les autres paramètres.
        /// </summary>
        /// <param name="aParentTaskLog"> Le Journal de tâche parent. </param>
        /// <param name="aLogMode"> Le Mode de journalisation. </param>
        public TaskLog(TaskLog aParentTaskLog, LogMode aLogMode)
        {
            if (aParentTaskLog != null)
            {
                myLogFolderPath = aParentTaskLog.LogFolderPath;
                myTextLogFileName = aParentTaskLog.TextLogFileName;
                myXmlLogFileName = aParentTaskLog.XmlLogFileName;
                // A child gets a tick-based Id instead of a GUID. It must be unique only relative
                // to other logs in the same tree, because GetTaskLogWithId matches on it.
                Id = DateTime.Now.Ticks.ToString();
                myLogMode = aLogMode;
                myParentTaskLog = aParentTaskLog;
                myTextPreffix = GetTextPreffix();
                // Level is always one more than the parent's, so the root is 0. When the parent is
                // null, this constructor leaves the defaults untouched and sets no Id.
                myLevel = myParentTaskLog.Level + 1;
                // Text prefixes are indented with one tab per nesting level; for example, a
                // grandchild (level 2) gets two tabs before
                // "task.log(parent):child.task.logs:task.log(id)". This replaces the prefix set
                // just above.
                myTextPreffix = new String((char)9, myLevel) + GetTextPreffix();
            }
        }



        /// <summary>
        /// Constructeur d'un Journal de Tâche avec aParentTaskLog seulement.
        /// </summary>
        /// <param name="aParentTaskLog"> Le Journal de tâche parent. </param>
        public TaskLog(TaskLog aParentTaskLog)
        {
            if (aParentTaskLog != null)
            {
                myLogFolderPath = aParentTaskLog.LogFolderPath;
                myTextLogFileName = aParentTaskLog.TextLogFileName;
                myXmlLogFileName = aParentTaskLog.XmlLogFileName;
                Id = DateTime.Now.Ticks.ToString();
                // The child inherits the parent's logging mode along with its folder and file
                // names.
                myLogMode = aParentTaskLog.Mode;
                myParentTaskLog = aParentTaskLog;
                myTextPreffix = GetTextPreffix();
                myLevel = myParentTaskLog.Level + 1;
                myTextPreffix = new String((char)9, myLevel) + GetTextPreffix();
            }
        }



        /// <summary>
        /// Constructeur d'un Journal de Tâche avec first-level parameters.
        /// </summary>
        /// <param name="aLogFolderPath"> Le Chemin de l'arborescence du dossier à utiliser pour le Log. </param>
        /// <param name="aXmlLogFileName"> Le Nom du fichier XML de journalisation. </param>
        /// <param name="aLogMode"> Le Mode de journalisation. </param>
        public TaskLog(string aLogFolderPath, string aXmlLogFileName, LogMode aLogMode)
        {
            myLogFolderPath = aLogFolderPath;
            // An empty or null XML name falls back to the pattern "log_*.log", whose "*" is later
            // replaced by the Id. The text name always defaults to "log_*.txt" here.
            myXmlLogFileName = string.IsNullOrEmpty(aXmlLogFileName) ? "log_*.log" : aXmlLogFileName;
            myTextLogFileName = "log_*.txt";
            Id = DateTime.Now.Ticks.ToString();
            Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myLogMode = aLogMode;
            myTextPreffix = GetTextPreffix();
            if (myLogFolderPath != "")
            {
                // Ensures a trailing backslash so file names can be appended by plain
                // concatenation. An empty folder is left empty, which disables SaveXmlRoot and the
                // folder-based SaveXml.
                myLogFolderPath = (myLogFolderPath.Substring(myLogFolderPath.Length - 1, 1) == "\\" ? myLogFolderPath : myLogFolderPath + "\\");
            }
        }



        /// <summary>
        /// Constructeur d'un Journal de Tâche avec aXmlLogFilePath et LogMode en paramètre optionnel.
        /// </summary>
        /// <param name="aXmlLogFilePath"> Le Chemin absolu du dossier à utiliser pour le Log. </param>
        /// <param name="aLogMode"> Le Mode de journalisation. </param>
        public TaskLog(string aXmlLogFilePath, LogMode aLogMode = LogMode.Manual) :
            this(Path.GetDirectoryName(aXmlLogFilePath), Path.GetFileName(aXmlLogFilePath), aLogMode) { }



        #endregion Constructors
        #region Methods

        /// <summary>
        /// La fonction de rappel Initialize Lifetime Service.
        /// </summary>
        /// <returns> Null si cet appel de fonction est une réussite, Echec si ce n'est pas le cas. </returns>
        public override Object InitializeLifetimeService()
        {
            // Returning null gives this remoted object an infinite lease, so it stays alive for
            // the life of the application domain instead of expiring between calls.
            return null;
        }



        /// <summary>
        /// Définit Log file.
        /// </summary>
        /// <param name="aLogFolderPath"> Le Chemin du dossier. </param>
        /// <param name="aTextLogFileName"> Le Nom du fichier texte du Log. </param>
        /// <param name="aXmlLogFileName"> Le Nom du fichier XML du Log. </param>
        public void SetLogFile(string aLogFolderPath, string aTextLogFileName = "", string aXmlLogFileName = "")
        {
            // An empty folder keeps the current one, while empty file names reset to the default
            // patterns rather than keeping the current names.
            myLogFolderPath = aLogFolderPath != "" ? aLogFolderPath : myLogFolderPath;
            myTextLogFileName = !string.IsNullOrEmpty(aTextLogFileName) ? aTextLogFileName : "log_*.txt";
            myXmlLogFileName = string.IsNullOrEmpty(aXmlLogFileName) ? "log_*.log" : aXmlLogFileName;
            if (myLogFolderPath != "")
            {
                myLogFolderPath = (myLogFolderPath.Substring(myLogFolderPath.Length - 1, 1) == "\\" ? myLogFolderPath : myLogFolderPath + "\\");
            }
        }



        /// <summary>
        /// Fusionne les résultats du parent.
        /// </summary>
        public void MergeParentTaskResults()
        {
            // Copies this log's results up into the parent. Calling it twice duplicates them.
            if (myParentTaskLog != null) myParentTaskLog.AddTaskResults(this);
        }



        /// <summary>
        /// Ajoutes les résultats des Tâches.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskResults(TaskLog aTaskLog)
        {
            // Each result is routed to the matching bucket of this log. It also goes into the main
            // list, and it may trigger a dynamic save per result. A kind not listed here is
            // skipped.
            foreach (TaskResult aTaskResult in aTaskLog.TaskResults)
                switch (aTaskResult.Kind)
                {
                    case TaskResult.TaskResultKind.Checkpoint:
                        AddTaskCheckpoint(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Error:
                        AddTaskError(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Exception:
                        AddTaskException(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Message:
                        AddTaskMessage(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Event:
                        AddTaskEvent(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Warning:
                        AddTaskWarning(aTaskResult);
                        break;
                }
        }


        /// <summary>
        /// Sort les résultats des Tâches.
        /// </summary>
        private void SortTaskResults()
        {
            // The per-kind lists are not serialized (XmlIgnore), so after deserialization they
            // must be rebuilt from the full result list. Otherwise every count and Has check would
            // report nothing.
            myTaskCheckpoints = new List<TaskResult>();
            myTaskErrors = new List<TaskResult>();
            myTaskEvents = new List<TaskResult>();
            myTaskExceptions = new List<TaskResult>();
            myTaskMessages = new List<TaskResult>();
            myTaskWarnings = new List<TaskResult>();
            foreach (TaskResult aTaskResult in myTaskResults)
            {
                switch (aTaskResult.Kind)
                {
                    case TaskResult.TaskResultKind.Checkpoint:
                        myTaskCheckpoints.Add(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Error:
                        myTaskErrors.Add(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Event:
                        myTaskEvents.Add(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Exception:
                        myTaskExceptions.Add(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Message:
                        myTaskMessages.Add(aTaskResult);
                        break;
                    case TaskResult.TaskResultKind.Warning:
                        myTaskWarnings.Add(aTaskResult);
                        break;
                }
            }
            // The child logs are deserialized the same way, so their lists are rebuilt too.
            foreach (TaskLog aChildTaskLog in myChildTaskLogs) aChildTaskLog.SortTaskResults();
        }


        /// <summary>
        /// Ajoute les Erreurs explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskErrors(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskErrors) AddTaskError( aResult);
        }
    
        /// <summary>
        /// Ajoute les Avertissements explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskWarnings(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskWarnings) AddTaskWarning( aResult);
        }
    
        /// <summary>
        /// Ajoute les Messages explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskMessages(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskMessages) AddTaskMessage( aResult);
        }
    
        /// <summary>
        /// Ajoute les Evenements explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskEvents(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskEvents) AddTaskEvent( aResult);
        }
    
        /// <summary>
        /// Ajoute les Exceptions explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskExceptions(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskExceptions) AddTaskException( aResult);
        }
    
        /// <summary>
        /// Ajoute les Checkpoints explicites d'une tâche.
        /// </summary>
        /// <param name="aTaskLog"> taskLog. </param>
        public void AddTaskCheckpoints(TaskLog aTaskLog)
        {
            foreach (TaskResult aResult in aTaskLog.myTaskCheckpoints) AddTaskCheckpoint( aResult);
        }
    
        /// <summary>
        /// Ajoute une Exception explicite d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> La nouvelle Exception TaskResult. </returns>
        public TaskResult AddTaskException(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            // The result Id is the current ticks plus this log's result count plus one. For
            // example, with 4 results already logged, it ends in "_5". Two results created within
            // the same tick still differ by the suffix.
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(),
                TaskResult.TaskResultKind.Exception, aCriticality,
                null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            // Each result is put in its kind list first and then in the full list, where
            // AddTaskResult may trigger the dynamic save.
            myTaskExceptions.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une Exception explicite d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aDescription"> La Description du Résultat de tâche. </param>
        /// <returns> La nouvelle Exception TaskResult. </returns>
        public TaskResult AddTaskException(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aDescription)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(),
                TaskResult.TaskResultKind.Exception, aCriticality,
                null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            aTaskResult.Description.SetValue(aDescription);
            myTaskExceptions.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une Exception explicite d'une tâche dans le log.
        /// </summary>
        /// <param name="aException"> L'Exception à l'origine du Résultat de tâche. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> La nouvelle Exception TaskResult. </returns>
        public TaskResult AddTaskException(Exception aException, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = System.DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Exception,
                aCriticality, aException, aApplicationModuleName, "");
            myTaskExceptions.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une Exception explicite d'une tâche dans le log.
        /// </summary>
        /// <param name="aException"> L'Exception à l'origine du Résultat de tâche. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aDescription"> La Description du Résultat de tâche. </param>
        /// <returns> La nouvelle Exception TaskResult. </returns>
        public TaskResult AddTaskException(Exception aException, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aDescription)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Exception,
                aCriticality, aException, aApplicationModuleName, "");
            aTaskResult.Description.SetValue(aDescription);
            myTaskExceptions.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une Exception TaskResult d'une tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        /// <returns> La nouvelle Exception TaskResult. </returns>
        public TaskResult AddTaskException(TaskResult aTaskResult)
        {
            // Adding the same result object twice stores it twice in both lists.
            myTaskExceptions.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }



        /// <summary>
        /// Ajoute une erreur d'une tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        /// <returns> La nouvelle Erreur TaskResult. </returns>
        public TaskResult AddTaskError(TaskResult aTaskResult)
        {
            myTaskErrors.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une erreur d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aDescription"> La Description du Résultat de tâche. </param>
        /// <returns> La nouvelle Erreur TaskResult. </returns>
        public TaskResult AddTaskError(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aDescription)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(),
                TaskResult.TaskResultKind.Error, aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            aTaskResult.Description.SetValue(aDescription);
            myTaskErrors.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une erreur d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aDescription"> La Description du Résultat de tâche. </param>
        /// <param name="aResultCode"> La Code de résultat de tâche. </param>
        /// <returns> La nouvelle Erreur TaskResult. </returns>
        public TaskResult AddTaskError(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aDescription, string aResultCode)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(),
                TaskResult.TaskResultKind.Error, aCriticality, null, aApplicationModuleName, "")
            { ResultCode = aResultCode };
            aTaskResult.Title.SetValue(aTitle);
            aTaskResult.Description.SetValue(aDescription);
            myTaskErrors.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute une erreur d'une tâche dans le log.
        /// </summary>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aResultCode"> La Code de résultat de tâche. </param>
        /// <returns> La nouvelle Erreur TaskResult. </returns>
        public TaskResult AddTaskError(TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aResultCode)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(),
                TaskResult.TaskResultKind.Error, aCriticality,
                null, aApplicationModuleName, "") { ResultCode = aResultCode };
            myTaskErrors.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }



        /// <summary>
        /// Adds a Warning explicitly to the task journal.
        /// </summary>
        /// <param name="aException"> L'Exception à l'origine du Résultat de tâche. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> La nouvelle TaskResult Avertissement. </returns>
        public TaskResult AddTaskWarning(Exception aException, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Warning,
                aCriticality, aException, aApplicationModuleName, "");
            myTaskWarnings.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }



        /// <summary>
        /// Ajoute un Avertissement TaskResult d'une tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        public void AddTaskWarning(TaskResult aTaskResult)
        {
            myTaskWarnings.Add(aTaskResult);
            AddTaskResult(aTaskResult);
        }



        /// <summary>
        /// Ajoute un Avertissement d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aDescription"> La Description du Résultat de tâche. </param>
        /// <returns> La nouvelle Avertissement TaskResult. </returns>
        public TaskResult AddTaskWarning(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aDescription)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Warning,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            aTaskResult.Description.SetValue(aDescription);
            myTaskWarnings.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoute un Avertissement d'une tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> La nouvelle Avertissement TaskResult. </returns>
        public TaskResult AddTaskWarning(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Warning,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            myTaskWarnings.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }

        /// <summary>
        /// Ajoute une erreur d'une tâche dans le log, de criticité haute.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche. </param>
        /// <returns> La nouvelle Erreur TaskResult. </returns>
        public TaskResult AddTaskError(string aTitle)
        {
            return AddTaskError(aTitle, TaskResult.TaskResultCriticality.High, "", "");
        }

        public TaskResult AddTaskError(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            return AddTaskError(aTitle, aCriticality, aApplicationModuleName, "");
        }

        /// <summary>
        /// Ajoute un Avertissement d'une tâche dans le log, de criticité basse.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche. </param>
        /// <returns> La nouvelle Avertissement TaskResult. </returns>
        public TaskResult AddTaskWarning(string aTitle)
        {
            return AddTaskWarning(aTitle, TaskResult.TaskResultCriticality.Low, "");
        }

        /// <summary>
        /// Ajoute un Evenement d'une tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        public void AddTaskEvent(TaskResult aTaskResult)
            {
                myTaskEvents.Add(aTaskResult);
                AddTaskResult(aTaskResult);
            }



        /// <summary>
        /// Ajoute un evenement à la tâche dans le log.
        /// </summary>
        /// <param name="aEventTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aEventDescription"> La Description de l’Evenement. </param>
        /// <param name="aResultCode"> La Code de Résultat de tâche. </param>
        /// <returns> Le nouveau TaskResult ajouté aux Evénements. </returns>
        public TaskResult AddTaskEvent(string aEventTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aEventDescription, string aResultCode)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Event,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aEventTitle);
            aTaskResult.Description.SetValue(aEventDescription);
            aTaskResult.ResultCode = aResultCode;
            myTaskEvents.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
    
        /// <summary>
        /// Ajoute un Message TaskResult d'une tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        public void AddTaskMessage(TaskResult aTaskResult)
        {
            myTaskMessages.Add(aTaskResult);
            AddTaskResult(aTaskResult);
        }
        /// <summary>
        /// Ajoute un Message à la tâche dans le log.
        /// </summary>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aResultCode"> La Code de Résultat de tâche. </param>
        /// <returns> Le nouveau TaskResult de type Message. </returns>
        public TaskResult AddTaskMessage(TaskResult.TaskResultCriticality aCriticality, string aResultCode)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Message,
                aCriticality, null, "", "") { ResultCode = aResultCode };
            myTaskMessages.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
    
        /// <summary>
        /// Ajoute un Message à la tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <param name="aMessageDescription"> La Description du Message. </param>
        /// <returns> Le nouveau TaskResult de type Message. </returns>
        public TaskResult AddTaskMessage(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName, string aMessageDescription)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Message,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            aTaskResult.Description.SetValue(aMessageDescription);
            myTaskMessages.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }
        /// <summary>
        /// Ajoutes un Message à la tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> Le nouveau TaskResult de type Message. </returns>
        public TaskResult AddTaskMessage(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Message,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            myTaskMessages.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }

        /// <summary>
        /// Ajoute un point de contrôle à la tâche dans le log.
        /// </summary>
        /// <param name="aTaskResult"> TaskResult. </param>
        public void AddTaskCheckpoint(TaskResult aTaskResult)
        {
            myTaskCheckpoints.Add(aTaskResult);
            AddTaskResult(aTaskResult);
        }

        /// <summary>
        /// Ajoute un point de contrôle à la tâche dans le log.
        /// </summary>
        /// <param name="aTitle"> Le Titre du Résultat de tâche, typiquement l'objet inspecté. </param>
        /// <param name="aCriticality"> La Criticité du Résultat de tâche. </param>
        /// <param name="aApplicationModuleName"> Le Nom du module d’Application source, à l’origine du Résultat. </param>
        /// <returns> Le nouveau TaskResult Point de contrôle. </returns>
        public TaskResult AddTaskCheckpoint(string aTitle, TaskResult.TaskResultCriticality aCriticality, string aApplicationModuleName)
        {
            DateTime now = DateTime.Now;
            long ticks = now.Ticks;
            TaskResult aTaskResult = new TaskResult(ticks.ToString() + "_" + (myTaskResults.Count + 1).ToString(), TaskResult.TaskResultKind.Checkpoint,
                aCriticality, null, aApplicationModuleName, "");
            aTaskResult.Title.SetValue(aTitle);
            myTaskCheckpoints.Add(aTaskResult);
            AddTaskResult(aTaskResult);
            return aTaskResult;
        }





        /// <summary>
        /// Ajoute un résultat de tâche.
        /// </summary>
        /// <param name="aTaskResult"> Le TaskResult. </param>
        public void AddTaskResult(TaskResult aTaskResult)
        {
            myTaskResults.Add(aTaskResult);

            // Snap appends one text line per result, and XmlDynamic rewrites the root XML file.
            // SnapAndXmlDynamic does both, and Manual writes nothing until SaveXml is called.
            if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic)
            {
                SaveTaskResultTextNode(aTaskResult);
            }
            if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic)
            {
                SaveXmlRoot();
            }
        }



        /// <summary>
        /// Ajoute un Journal de Tâche enfant.
        /// </summary>
        /// <returns> La nouvelle Journal de Tâche </returns>
        public TaskLog AddChildTaskLog()
        {
            // The new child shares this log's mode and file locations and is registered
            // immediately. In dynamic modes, that writes the child's header or the root XML file
            // at once.
            TaskLog aTaskLog = new TaskLog(this, Mode);
            AddChildTaskLog(aTaskLog);
            return aTaskLog;
        }



        /// <summary>
        /// Ajoute un Journal de Tâche enfant.
        /// </summary>
        /// <param name="aChildTaskLog"> Le Journal de Tâche ENfant. </param>
        public void AddChildTaskLog(TaskLog aChildTaskLog)
        {
            // A null child is still added to the list, but it produces no output. Recursive
            // methods that walk the children would then fail on it.
            myChildTaskLogs.Add(aChildTaskLog);
            if (aChildTaskLog != null)
            {
                if (myLogMode == LogMode.Snap ||
                    myLogMode == LogMode.SnapAndXmlDynamic) 
                    SaveTaskLogTextNode(aChildTaskLog);
                if (myLogMode == LogMode.XmlDynamic ||
                    myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
            }
        }


        /// <summary>
        /// Retire un Journal de Tâches enfant spécifique.
        /// </summary>
        /// <param name="aChildTaskLog"> Le Journal de Tâche ENfant. </param>
        public void RemoveChildTaskLog(TaskLog aChildTaskLog)
        {
            // Matches by reference, not by Id or equality. The break is required, because
            // continuing the foreach after Remove would throw for a modified collection. Only the
            // first occurrence is removed.
            foreach (TaskLog aChild in myChildTaskLogs)
            {
                if (ReferenceEquals(aChild, aChildTaskLog))
                {
                    myChildTaskLogs.Remove(aChild);
                    break;
                }
            }
        }

        /// <summary>
        /// Définit Task general properties.
        /// </summary>
        /// <param name="aTaskName"> Le Nom de cette Tâche. </param>
        /// <param name="aTaskTitle"> le Titre de cette Tâche. </param>
        /// <param name="aTaskDescription"> La Description de cette Tâche. </param>
        public void Task_SetGeneralProperties(string aTaskName, string aTaskTitle, string aTaskDescription)
        {
            if (myTask.Name != aTaskName)
            {
                // Because of the else, SnapAndXmlDynamic only writes the text line here and does
                // not rewrite the XML. The same pattern applies in every setter below. The file
                // write happens only when the value actually changes, and it happens before the
                // value is stored.
                if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("task.properties:name", aTaskName);
                else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
            }
            myTask.Name = aTaskName;
            if (myTask.Title.GetLabel() != aTaskTitle)
            {
                if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("task.properties:title", aTaskTitle);
                else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
            }
            myTask.Title.SetValue(aTaskTitle);
            if (myTask.Description.GetLabel() != aTaskDescription)
            {
                if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("task.properties:description", aTaskDescription);
                else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
            }
            myTask.Description.SetValue(aTaskDescription);
        }
    
        /// <summary>
        /// Définit Execution Progressmax.
        /// </summary>
        /// <param name="aExecutionProgressMax"> Le maximum de l'Execution Index de Progression de la tâche,
        ///  atteigne la valeur de cette option Max quand la tâche est complétée. </param>
        public void SetExecutionProgressmax(int aExecutionProgressMax)
        {
            myExecutionProgressMax = aExecutionProgressMax;
            // The maximum is stored as a float although the parameter is an int.
            if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("execution.state:progressMax", aExecutionProgressMax.ToString());
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
        }



        /// <summary>
        /// Met ExecutionProgressIndex.
        /// </summary>
        /// <param name="aExecutionProgressIndex"> L'Index de l'Execution Index de Progression de la tâche,
        ///  atteigne la valeur de l'Index Max quand la tâche est complétée. </param>
        public void SetExecutionProgressIndex(float aExecutionProgressIndex)
        {
            myExecutionProgressIndex = aExecutionProgressIndex;
            if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("execution.state:progressIndex", aExecutionProgressIndex.ToString());
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
        }
    
        /// <summary>
        /// Met Execution State.
        /// </summary>
        /// <param name="aExecutionState"> L'état d'Execution de la tâche. </param>
        public void SetExecutionState(Task.TaskExecutionState aExecutionState)
        {
            myExecutionState = aExecutionState;
            if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("execution.state:state", aExecutionState.ToString());
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
        }
    
        /// <summary>
        /// Met Execution Status.
        /// </summary>
        /// <param name="aExecutionStatus"> L'état d'Execution de la tâche. </param>
        public void SetExecutionStatus(Task.TaskExecutionStatus aExecutionStatus)
        {
            myExecutionStatus = aExecutionStatus;
            if (myLogMode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("execution.Status:Status", aExecutionStatus.ToString());
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
        }
    
        /// <summary>
        /// Définit Result Level.
        /// </summary>
        /// <param name="aResultLevel"> Le niveau de résultat d’Execution de la tâche. </param>
        public void SetResultLevel(int aResultLevel)
        {
            myExecutionResultLevel = aResultLevel;
            // Mode reads the same field as myLogMode, so this test is equivalent to the others.
            if (Mode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic) SaveLogInt("execution.state:resultLevel", aResultLevel.ToString());
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic) SaveXmlRoot();
        }

        /// <summary>
        /// Définit Task détail properties.
        /// </summary>
        /// <param name="aName"> Le Nom des Propriétés du détail de cette Tâche. </param>
        /// <param name="aValue"> Les Propriétés du Détail de chaque tâche. </param>
        public void Task_AddDetailProperties(string aName, string aValue)
        {
            myTask.Detail.AddAttribute(new ObjectAttribute(aName, aValue, ObjectAttributeValueType.Text));
            // Detail attributes are always added, even when a name repeats. Only the text log
            // records the key as "task.properties.detail:<name>".
            if (Mode == LogMode.Snap || myLogMode == LogMode.SnapAndXmlDynamic)
                SaveLogInt("task.properties:task.properties.detail:" + aName, aValue);
            else if (myLogMode == LogMode.XmlDynamic || myLogMode == LogMode.SnapAndXmlDynamic)
                SaveXmlRoot();
        }
    
        /// <summary>
        /// Permet de rajouter des attributs à l’informations d'exécution.
        /// </summary>
        /// <param name="someReportAttributeNames"> L’attribut et la valeur correspondante. </param>
        public void SetReportAttributes(List<string> someReportAttributeNames)
        {
            // The caller's list is stored by reference, so later changes to it alter the report
            // columns. Null is allowed and yields no extra columns.
            myReportAttributeNames = someReportAttributeNames;
        }


        /// <summary>
        /// Efface les Résultats de Tâches.
        /// </summary>
        public void ClearTaskResults()
        {
            myTaskErrors.Clear();
            myTaskWarnings.Clear();
            myTaskMessages.Clear();
            myTaskExceptions.Clear();
            myTaskEvents.Clear();
            myTaskCheckpoints.Clear();
            myTaskResults.Clear();
        }
        


        /// <summary>
        /// Efface les Erreurs de Tâches.
        /// </summary>
        public void ClearTaskErrors() { myTaskErrors.Clear(); }



        /// <summary>
        /// Efface les Avertissements de Tâches.
        /// </summary>
        public void ClearTaskWarnings() { myTaskWarnings.Clear(); }



        /// <summary>
        /// Efface les Messages de Tâches.
        /// </summary>
        public void ClearTaskMessages() { myTaskMessages.Clear(); }



        /// <summary>
        /// Efface les exceptions de Tâches.
        /// </summary>
        public void ClearTaskExceptions() { myTaskExceptions.Clear(); }



        /// <summary>
        /// Efface les points de controles de Tâches.
        /// </summary>
        public void ClearTaskCheckpoints() { myTaskCheckpoints.Clear(); }



        /// <summary>
        /// Prend le préfixe de texte.
        /// </summary>
        /// <returns> Le préfixe de texte. </returns>
        private string GetTextPreffix()
        {
            // Child prefixes name only the direct parent's Id, not the full chain. Within the
            // shared file, lines are therefore told apart by these two Ids plus the indentation.
            if (myParentTaskLog != null)
                return string.Concat(new string[] { "task.log(",
                                        myParentTaskLog.Id,
                                        "):child.task.logs:task.log(",
                                        Id,
                                        ")" });
            return "task.log(" + Id + ")";
        }



        /// <summary>
        /// Prend le chemin de fichier de rapport.
        /// </summary>
        /// <param name="aLogMode"> (Optionnel) Le Mode de journalisation. </param>
        /// <param name="aLogFolderPath"> (Optionnel) Le Chemin du dossier qui contiendra le log. </param>
        /// <returns> Le chemin de fichier de rapport. </returns>
        public string GetLogFilePath(LogMode aLogMode = LogMode.Snap, string aLogFolderPath = null)
        {
            if (aLogFolderPath == null) aLogFolderPath = myLogFolderPath;
            // A child log never uses its own folder or file names, and it ignores aLogFolderPath.
            // It always resolves to the root's path, so the whole tree writes into one text file
            // and one XML file.
            if (myParentTaskLog != null) return myParentTaskLog.GetLogFilePath(aLogMode);
            if (aLogMode == LogMode.Snap || aLogMode == LogMode.SnapAndXmlDynamic)
                return GetLogFilePath(aLogFolderPath, myTextLogFileName, LogMode.Snap);
            return GetLogFilePath(aLogFolderPath, myXmlLogFileName, LogMode.XmlDynamic);
        }
        private string GetLogFilePath(string aLogFolderPath, string aTextLogFileName, LogMode aLogMode = LogMode.Snap)
        {
            // The "*" in the file name pattern is replaced by this log's Id; for example,
            // "log_*.txt" with Id "42" gives "log_42.txt". With an empty name, the file falls back
            // to "log_<Id>" plus ".txt" for Snap and ".log" otherwise. The folder is concatenated
            // as is, so it must already end with a separator.
            return aLogFolderPath +
                (string.IsNullOrEmpty(aTextLogFileName) ? "log_" + Id +
                (aLogMode == LogMode.Snap ? ".txt" : ".log") : aTextLogFileName.Replace("*", Id));
        }



        /// <summary>
        /// Obtient le Journal de tâche Racine.
        /// </summary>
        /// <returns> Le Journal de tâche Racine. </returns>
        public TaskLog GetRootTaskLog()
        {
            TaskLog aTaskLog = this;
            int iCounter = 0;
            // Walks up at most 17 parents. A deeper or cyclic chain stops there and returns an
            // intermediate log instead of looping forever.
            while (aTaskLog.GetParentTaskLog() != null && iCounter < 17)
            {
                iCounter++;
                aTaskLog = aTaskLog.GetParentTaskLog();
            }
            return aTaskLog;
        }





        /// <summary>
        /// Obtient le Journal de tâche parent.
        /// </summary>
        /// <returns> Le Journal de tâche parent. </returns>
        public TaskLog GetParentTaskLog()
        {
            return myParentTaskLog;
        }




        /// <summary>
        /// Obtient les Résultats de tâches de tous les types.
        /// </summary>
        /// <param name="aIsRecursive"> Est-ce récuratif. </param>
        /// <returns> La liste des Résultats de tâches. </returns>
        public List<TaskResult> GetTaskResults(bool aIsRecursive)
        {
            // All six kinds are passed, so this returns every result of this log and, if
            // recursive, of its descendants.
            return GetTaskResults(new TaskResult.TaskResultKind[] {
                TaskResult.TaskResultKind.Checkpoint,
                TaskResult.TaskResultKind.Error,
                TaskResult.TaskResultKind.Event,
                TaskResult.TaskResultKind.Exception,
                TaskResult.TaskResultKind.Message,
                TaskResult.TaskResultKind.Warning
                }, aIsRecursive);
        }
    
        /// <summary>
        /// Obtient les Résultats de tâches filtrés par un Type de Résultat.
        /// </summary>
        /// <param name="someKinds"> Les Types de Résultat. </param>
        /// <param name="aIsRecursive"> Est-ce récuratif. </param>
        /// <returns> La liste des Résultats de tâches filtrés par un Type de Résultat. </returns>
        public List<TaskResult> GetTaskResults(TaskResult.TaskResultKind[] someKinds, bool aIsRecursive)
        {
            List<TaskResult> aResults = new List<TaskResult>();
             // Keeps the insertion order of this log's results, followed by each child's results
             // in child order, depth-first.
             foreach (TaskResult aTaskResult in myTaskResults)
            {
                foreach (TaskResult.TaskResultKind aKind in someKinds)
                    if (aTaskResult.Kind == aKind)
                    { aResults.Add(aTaskResult); break; }
            }
            if (aIsRecursive)
                foreach (TaskLog aTaskLog in ChildTaskLogs)
                    aResults.AddRange(aTaskLog.GetTaskResults(someKinds, aIsRecursive));
            return aResults;
        }
    
        /// <summary>
        /// Obtient les Erreurs/Avertissements explicites de la tâche.
        /// </summary>
        /// <returns> La liste des Résultats d’Erreurs/Avertissements explicites de la tâche. </returns>
        public List<TaskResult> GetTaskErrorsAndWarnings()
        {
            List<TaskResult> aResults = new List<TaskResult>();
            // Only this log's own lists are used, not the children's, and errors come before
            // warnings.
            foreach (TaskResult aResult in TaskErrors) aResults.Add(aResult);
            foreach (TaskResult aWarning in TaskWarnings) aResults.Add(aWarning);
            return aResults;
        }

        /// <summary>
        /// Obtient les Erreurs/Avertissements/Exceptions explicites de la tâche.
        /// </summary>
        /// <returns> La liste des Résultats d’Erreurs/Avertissements/Exceptions explicites de la tâche. </returns>
        public List<TaskResult> GetTaskErrorsAndWarningsAndExceptions()
        {
            List<TaskResult> aResults = new List<TaskResult>();
            foreach (TaskResult aResult in TaskErrors) aResults.Add(aResult);
            foreach (TaskResult aWarning in TaskWarnings) aResults.Add(aWarning);
            foreach (TaskResult aException in TaskExceptions) aResults.Add(aException);
            return aResults;
        }

        #endregion Methods
        /// <summary>
        /// Obtient le nombre de résultats de tâches.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches. </returns>
        public int GetTaskResultsRecursiveCount()
        {
            // Sums over the whole subtree. The kind-specific counts below read the per-kind lists,
            // so they are only correct after SortTaskResults for a reloaded log.
            int resultsCount = myTaskResults.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskResultsRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Erreur.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Erreur. </returns>
        public int GetTaskErrorsRecursiveCount()
        {
            int resultsCount = myTaskErrors.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskErrorsRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Avertissement.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Avertissement. </returns>
        public int GetTaskWarningsRecursiveCount()
        {
            int resultsCount = myTaskWarnings.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskWarningsRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Message.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Message. </returns>
        public int GetTaskMessagesRecursiveCount()
        {
            int resultsCount = myTaskMessages.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskMessagesRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Evénement.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Evénement. </returns>
        public int GetTaskEventsRecursiveCount()
        {
            int resultsCount = myTaskEvents.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskEventsRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Exception.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Exception. </returns>
        public int GetTaskExceptionsRecursiveCount()
        {
            int resultsCount = myTaskExceptions.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskExceptionsRecursiveCount();
            return resultsCount;
        }
    
        /// <summary>
        /// Obtient le nombre de résultats de tâches de type Point de contrôle.
        /// </summary>
        /// <returns> Le nombre de résultats de tâches de type Point de contrôle. </returns>
        public int GetTaskCheckpointsRecursiveCount()
        {
            int resultsCount = myTaskCheckpoints.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                resultsCount += aTaskLog.GetTaskCheckpointsRecursiveCount();
            return resultsCount;
        }

        /// <summary>
        /// Obtient le nombre de Journal de Tâche enfants.
        /// </summary>
        /// <returns> Le nombre de Journal de Tâche enfants. </returns>
        public int GetChildTaskLogsRecursiveCount()
        {
            // Counts every descendant log, not only the direct children.
            int childCount = myChildTaskLogs.Count;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
                childCount += aTaskLog.GetChildTaskLogsRecursiveCount();
            return childCount;
        }

        /// <summary>
        /// Query if this object has results.
        /// </summary>
        /// <returns> True if results, false if not. </returns>
        public bool HasResults()
        {
            // Events are not part of this test, so a log holding only events reports no results.
            bool bResults = HasTaskErrors() || HasTaskWarnings() || HasTaskMessages() || HasTaskExceptions() ||
                HasTaskCheckpoints();
            return bResults;
        }




        /// <summary>
        /// Query if this object has Task Errors.
        /// </summary>
        /// <returns> if task Errors, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskErrors()
        {
            // Checks this log and then its descendants depth-first, stopping at the first match.
            bool bResult = myTaskErrors.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskErrors();
                if (bResult) break;
            }
            return bResult;
        }

        /// <summary>
        /// Query if this object has task Checkpoints.
        /// </summary>
        /// <returns> if task Checkpoints, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskCheckpoints()
        {
            bool bResult = myTaskCheckpoints.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskCheckpoints();
                if (bResult) break;
            }
            return bResult;
        }

        /// <summary>
        /// Query if this object has Task Errors or Exceptions.
        /// </summary>
        /// <returns> if task Errors or Exceptions, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskErrorsOrExceptions()
        {
            return HasTaskErrors() || HasTaskExceptions();
        }

        /// <summary>
        /// Query if this object has Task Errors or Exceptions or Warnings.
        /// </summary>
        /// <returns> if task Errors or Exceptions or Warnings, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskErrorsOrExceptionsOrWarnings()
        {
            return HasTaskErrors() || HasTaskWarnings() || HasTaskExceptions();
        }

        /// <summary>
        /// Query if this object has task Warnings.
        /// </summary>
        /// <returns> if task Warnings, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskWarnings()
        {
            bool bResult = myTaskWarnings.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskWarnings();
                if (bResult) break;
            }
            return bResult;
        }

        /// <summary>
        /// Query if this object has task Messages.
        /// </summary>
        /// <returns> if task Messages, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskMessages()
        {
            bool bResult = myTaskMessages.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskMessages();
                if (bResult) break;
            }
            return bResult;
        }

        /// <summary>
        /// Query if this object has task Events.
        /// </summary>
        /// <returns> if task Events, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskEvents()
        {
            bool bResult = myTaskEvents.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskEvents();
                if (bResult) break;
            }
            return bResult;
        }

        /// <summary>
        /// Query if this object has task Exceptions.
        /// </summary>
        /// <returns> if task Exceptions, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskExceptions()
        {
            bool bResult = myTaskExceptions.Count > 0;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                bResult = bResult || aTaskLog.HasTaskExceptions();
                if (bResult) break;
            }
            return bResult;
        }
    
        /// <summary>
        /// Query if this object has task Child Task logs.
        /// </summary>
        /// <returns> if task Child Task logs, <c>true</c> else <c>false</c>. </returns>
        public bool HasTaskChildTaskLogs()
        {
            // Only direct children are counted here, unlike the recursive queries.
            return myChildTaskLogs.Count > 0;
        }

        /// <summary>
        /// Obtient Task Log with aId.
        /// </summary>
        /// <param name="aId"> l’Id a trouvé. </param>
        /// <returns> The task log with aId. </returns>
        public TaskLog GetTaskLogWithId(string aId)
        {
            // Ids are compared case-insensitively. The search is depth-first and returns the first
            // match, and a null aId throws.
            if (Id.ToUpper().Equals(aId.ToUpper())) return this;
            TaskLog iTaskLog = null;
            foreach (TaskLog aTaskLog in myChildTaskLogs)
            {
                iTaskLog = aTaskLog.GetTaskLogWithId(aId);
                if (iTaskLog != null) break;
            }
            if (iTaskLog == null) return null;
            return iTaskLog;
        }
    
        /// <summary>
        /// Obtient Task Result with aId.
        /// </summary>
        /// <param name="aId"> l’Id a trouvé. </param>
        /// <returns> The task result with aId. </returns>
        public TaskResult GetTaskResultWithId(string aId)
        {
            TaskResult iResult = null;
            // Only this log's own results are searched, not those of the children.
            foreach (TaskResult aResult in myTaskResults)
                if (aResult.Id.ToUpper().Equals(aId.ToUpper()))
                {
                    iResult = aResult;
                    break;
                }

            if (iResult == null) return null;
            return iResult;
        }
    
        /// <summary>
        /// Charges the task log from XMl file.
        /// </summary>
        /// <returns> The TaskLog. </returns>
        public static TaskLog Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            TaskLog iLog = null;
            StreamReader aStreamReader = null;
            try
            {
                if (aIsCheckXml)
                {
                    // DTD processing is prohibited and no resolver is set, so the file cannot pull
                    // in external entities or documents during validation.
                    XmlReaderSettings aReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XDocument aDocument;
                    using (XmlReader aReader = XmlReader.Create(aFilePath, aReaderSettings)) aDocument = XDocument.Load(aReader);
                    XmlSchemaSet aSchemaSet = null;
                    aSchemaSet = raldelio.data.serialization.XsdLoader.
                        LoadXmlSchemaSet(aSchemaSet, Assembly.Load("raldelio"), new List<string> { "raldelio.data.xsd.TaskLog.xsd",
                        "raldelio.data.xsd.TaskResult.xsd",
                        "raldelio.data.xsd.Task.xsd",
                        "raldelio.data.xsd.GlobalObjectAttribute.xsd",
                        "raldelio.data.xsd.GlobalObjectAttributeValue.xsd",
                        "raldelio.data.xsd.ObjectDetail.xsd",
                        "raldelio.data.xsd.ObjectAttribute.xsd",
                        "raldelio.data.xsd.ObjectAttributeValueType.xsd"
                            });
                    // Every validation problem is recorded as an error in aLoadTaskLog, and
                    // loading continues past it.
                    aDocument.Validate(aSchemaSet, delegate(object sender, ValidationEventArgs e)
                    {
                        aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.High, "", e.Message);
                    });
                }
                // Any error, exception or warning already present in aLoadTaskLog or its children
                // also blocks deserialization. A caller must pass a fresh log, or the method
                // returns null even for a valid file. aLoadTaskLog must not be null.
                if(!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer aTaskMessageSerializer = new XmlSerializer(typeof(TaskLog));
                    aStreamReader = new StreamReader(aFilePath);
                    iLog = (TaskLog)aTaskMessageSerializer.Deserialize(XmlReader.Create(aStreamReader));
                    // Rebuilds the per-kind lists, which the XML does not carry.
                    iLog.SortTaskResults();
                }
            }
            catch (System.Exception ex) { aLoadTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, ""); }
            finally { if (aStreamReader != null) aStreamReader.Close(); }
            return iLog;
        }





        /// <summary>
        /// Charge cette Object depuis Xml String.
        /// </summary>
        /// <param name="aXmlString"> Chaîne XML a charger. </param>
        /// <param name="aIsCheckXml"> Est-ce vérifie qu’un Xml String est bien formé. </param>
        /// <param name="aLoadTaskLog"> La Tâche associée à l’opération actuelle. </param>
        /// <returns> The object from XML String. </returns>
        public static TaskLog LoadFromXmlString(string aXmlString, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            // Unlike Load, this returns an empty Manual log rather than null when validation or
            // deserialization fails.
            TaskLog iLog = new TaskLog(TaskLog.LogMode.Manual);
            // A private log collects the problems, so errors already in the caller's log do not
            // block this load. Those problems are merged into the caller's log afterwards.
            TaskLog internalLoadTaskLog = new TaskLog(TaskLog.LogMode.Manual);
            try
            {
                if (aIsCheckXml)
                {
                    XmlReaderSettings aReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XDocument aDocument;
                    using (XmlReader aReader = XmlReader.Create(new StringReader(aXmlString), aReaderSettings)) aDocument = XDocument.Load(aReader);
                    XmlSchemaSet aSchemaSet = null;
                    aSchemaSet = raldelio.data.serialization.XsdLoader.
                        LoadXmlSchemaSet(aSchemaSet, Assembly.Load("raldelio"), new List<string> { "raldelio.data.xsd.TaskLog.xsd",
                        "raldelio.data.xsd.TaskResult.xsd",
                        "raldelio.data.xsd.Task.xsd",
                        "raldelio.data.xsd.GlobalObjectAttribute.xsd",
                        "raldelio.data.xsd.GlobalObjectAttributeValue.xsd",
                        "raldelio.data.xsd.ObjectDetail.xsd",
                        "raldelio.data.xsd.ObjectAttribute.xsd",
                        "raldelio.data.xsd.ObjectAttributeValueType.xsd" });
                    aDocument.Validate(aSchemaSet, delegate(object sender, ValidationEventArgs e)
                    {
                        internalLoadTaskLog.AddTaskError(
                            "Xml String not valid.", TaskResult.TaskResultCriticality.High, "", e.Message);
                    }
                    );
                }
                if(!internalLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer aTaskMessageSerializer = new XmlSerializer(typeof(TaskLog));
                    StringReader aStreamReader = new StringReader(aXmlString);
                    iLog = (TaskLog)aTaskMessageSerializer.Deserialize(XmlReader.Create(aStreamReader));
                    iLog.SortTaskResults();
                }
            }
            catch (System.Exception ex)
            {
                internalLoadTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
            }
            // The caller's log may be null here. In that case, validation problems and exceptions
            // are silently dropped.
            if (aLoadTaskLog != null) aLoadTaskLog.AddTaskResults(internalLoadTaskLog);
            return iLog;
        }
    
        /// <summary>
        /// Enregistre l'objet actuel dans son fichier source.
        /// </summary>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        public bool SaveXml()
        {
            // Uses this log's own folder and file name pattern. For a child, these were copied
            // from the parent at creation.
            return SaveXml(myLogFolderPath, myXmlLogFileName);
        }

        /// <summary>
        /// Enregistre XML.
        /// </summary>
        /// <param name="aLogFolderPath"> Le Chemin du dossier Log. </param>
        /// <param name="aLogFileName"> Le Nom du fichier Log. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        public bool SaveXml(string aLogFolderPath, string aLogFileName)
        {
            if (aLogFolderPath != "")
            {
                // An empty folder means no XML file is configured, so the method returns false
                // without writing.
                string aLogFilePath = aLogFolderPath + (string.IsNullOrEmpty(aLogFileName) ?
                    "log_" + Id + ".log" : aLogFileName.Replace("*", Id));
                return SaveXml(aLogFilePath);
            }
            return false;
        }

        /// <summary>
        /// Enregistre XML.
        /// </summary>
        /// <param name="aLogFilePath"> Le Chemin de fichier de log. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        public bool SaveXml(string aLogFilePath)
        {
            bool bFlag = false;
            StreamWriter aStreamWriter = null;
            try
            {
                // Creates the missing folder. A bare file name has an empty directory part, and
                // the resulting exception ends up as a false return.
                if (!Directory.Exists(Path.GetDirectoryName(aLogFilePath))) Directory.CreateDirectory(Path.GetDirectoryName(aLogFilePath));
                XmlSerializer aTaskMessageSerializer = new XmlSerializer(this.GetType());
                // The file is overwritten, not appended, and written in UTF-8.
                aStreamWriter = new StreamWriter(aLogFilePath, false, System.Text.Encoding.UTF8);
                aTaskMessageSerializer.Serialize(aStreamWriter, this);
                bFlag = true;
            }
            catch (System.Exception ex)
            {
                // Failures are not reported beyond the false return value.
                ex.ToString();
                bFlag = false;
            }
            finally
            {
                if (aStreamWriter != null) aStreamWriter.Close();
            }
            return bFlag;
        }


        /// <summary>
        /// Enregistre XML à la racine du Journal.
        /// </summary>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        public bool SaveXmlRoot()
        {
            bool bFlag = false;
            // This loop body runs at most once because of the unconditional break. It only
            // proceeds when both this log's folder and XML file name are set; otherwise nothing is
            // saved and the result is false.
            while (!string.IsNullOrEmpty(myLogFolderPath) & !string.IsNullOrEmpty(myXmlLogFileName))
            {
                // Saves the whole tree from the root, using the root's own folder and file name.
                // Every dynamic change in any child therefore rewrites the complete XML file.
                TaskLog aTaskLog = GetRootTaskLog();
                if (aTaskLog != null)
                {
                    bFlag = aTaskLog.SaveXml();
                }
                break;
            }
            return bFlag;
        }

        /// <summary>
        /// Enregistre le Rapport de tâche.
        /// </summary>
        /// <param name="aIsAppend"> (Optionnel) Est-ce tenir à l’impression. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        public bool SaveReport(bool aIsAppend = false)
        {
            StreamWriter aTextWriter = null;
            bool bFlag = false;
            try
            {
                // The report goes to the root's text log path, the same file that Snap mode
                // appends to.
                string logFilePath = GetLogFilePath(LogMode.Snap);
                if (!Directory.Exists(Path.GetDirectoryName(logFilePath))) Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                string lSep = "\t", lDQ = "\"", sLine = "";
                // The header row is written only when a new file is started. Appending to an
                // existing file assumes it already has a header with the same columns.
                if (File.Exists(logFilePath) && aIsAppend) aTextWriter = File.AppendText(logFilePath);
                else
                {
                    aTextWriter = File.CreateText(logFilePath);
                    sLine = "";
                    sLine += lDQ + "Kind" + lDQ;
                    sLine += lSep + lDQ;
                    sLine += "ResultCode" + lDQ;
                    if (myReportAttributeNames != null) foreach (string aName in myReportAttributeNames)
                        {
                            sLine += lSep;
                            sLine += lDQ + aName + lDQ;
                        }
                    aTextWriter.WriteLine(sLine);
                }
                foreach (TaskResult aResult in myTaskResults)
                {
                    sLine = "";
                    // Error results are marked "E", and every other kind, including messages and
                    // checkpoints, is marked "W".
                    sLine += lDQ + (aResult.Kind == TaskResult.TaskResultKind.Error ? "E" : "W").Replace(lDQ, lDQ + lDQ) + lDQ;
                    sLine += lSep;
                    // Quotes are doubled so that a result code containing a quote stays a single
                    // field.
                    sLine += lDQ + aResult.ResultCode.Replace(lDQ, lDQ + lDQ) + lDQ;


                    // One tab-separated column per configured attribute name, in list order. A
                    // result without that attribute gets an empty field, so the columns stay
                    // aligned with the header.
                    if (myReportAttributeNames != null)
                        foreach (string aReportAttName in myReportAttributeNames)
                        {
                            sLine += lSep;
                            BasicObjectAttribute aAtt = null;
                            if (aResult.Detail != null)
                                if ((aAtt = aResult.Detail.GetAttributeWithName(aReportAttName)) != null)
                                {
                                    sLine += lDQ + aAtt.GetValue() + lDQ;
                                }
                        }
                    aTextWriter.WriteLine(sLine);
                }
                bFlag = true;
            }
            catch { bFlag = false; }
            finally { if (aTextWriter != null) aTextWriter.Close(); }
            return bFlag;
        }

        /// <summary>
        ///     Returns XML text representing the internal properties/fields of the current object.
        ///     Used to marshal an instance in Xml,(for example, making a 'deep-copies' clone of a class)
        /// </summary>
        /// <returns> An XML string representation of the current object. </returns>
        public string ToXml()
        {
            string sOut = "";
            StringWriter aStringWriter = null;
            try
            {
                XmlSerializer aTaskMessageSerializer = new XmlSerializer(this.GetType());
                aStringWriter = new StringWriter();
                aTaskMessageSerializer.Serialize(aStringWriter, this);
                sOut = aStringWriter.ToString();
            }
            catch { }
            finally
            {
                if (aStringWriter != null) aStringWriter.Close();
            }
            return sOut;
        }
        #region TextNodeMethods

        /// <summary>
        /// Prend le nœud de texte.
        /// </summary>
        /// <returns> Le nœud de texte. </returns>
        public string GetTextNode()
        {
            string text = "";
            text += "task.log\n";
            if (!string.IsNullOrEmpty(Date)) text = text + "\t" + myTextPreffix + ":date=\"" + Date + "\"\n";
            if (!string.IsNullOrEmpty(Id)) text = text + "\t" + myTextPreffix + ":id=\"" + Id + "\"\n";
            text = text + "\t" + myTextPreffix + ":logMode=\"" + myLogMode + "\"\n";
            if (!string.IsNullOrEmpty(myInstanceName)) text = text + "\t" + myTextPreffix + ":instance.name=\"" + myInstanceName + "\"\n";
            if (!string.IsNullOrEmpty(myApplicationInstanceName)) text = text + "\t" + myTextPreffix + ":applicationInstance.name=\"" + myApplicationInstanceName + "\"\n";
            if (myTask != null)
            {
                // The task's node is keyed by this log's own Id, without the parent chain used in
                // the text prefix, and is indented by level.
                text = text + myTask.GetTextNode("task.log(" + Id + "):task", "\t" + new string((char)9, myLevel));
            }
            text = text + "\t" + myTextPreffix + ":execution.state:progressIndex=\"" + myExecutionProgressIndex + "\"\n";
            text = text + "\t" + myTextPreffix + ":execution.state:progressMax=\"" + myExecutionProgressMax + "\"\n";
            text = text + "\t" + myTextPreffix + ":execution.state:state=\"" + myExecutionStatus + "\"\n";
            text = text + "\t" + myTextPreffix + ":execution.state:resultLevel=\"" + myExecutionResultLevel + "\"\n";
            if (myExecutionCustomStatus != "") text = text + "\t" + myTextPreffix + ":execution.state:customStatus=\"" + myExecutionCustomStatus + "\"\n";
            if (myExecutionStartDate != "") text = text + "\t" + myTextPreffix + ":execution.state:startDate=\"" + myExecutionStartDate + "\"\n";
            if (myExecutionRestartDate != "") text = text + "\t" + myTextPreffix + ":execution.state:reStartDate=\"" + myExecutionRestartDate + "\"\n";
            if (myExecutionEndDate != "") text = text + "\t" + myTextPreffix + ":execution.state:endDate=\"" + myExecutionEndDate + "\"\n";
            return text;
        }



        /// <summary>
        /// Sauvegarde Task Log textuel.
        /// </summary>
        /// <param name="aTaskLog"> Le Journal de Tâche. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        private bool SaveTaskLogTextNode(TaskLog aTaskLog)
        {
            // A child's whole header block is appended into the shared file, followed by a blank
            // line.
            return aTaskLog == null ? false : SaveTextNode(aTaskLog.GetTextNode() + "\n");
        }



        
        
        /// <summary>
        /// Sauvegarde Task Result textuel.
        /// </summary>
        /// <param name="aTaskResult"> Le Résultat de Tâche. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        private bool SaveTaskResultTextNode(TaskResult aTaskResult)
        {
            // Results are written under this log's prefix with ":task.result", indented one tab
            // more than the level.
            return aTaskResult == null ? false : SaveTextNode(aTaskResult.GetTextNode(myTextPreffix + ":task.result",
                "\t" + new string((char)9, myLevel)) + "\n");
        }



        /// <summary>
        /// Sauvegarde une propriété textuelle du Journal.
        /// </summary>
        /// <param name="aName"> Le Nom. </param>
        /// <param name="aValue"> La Valeur. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        private bool SaveLogInt(string aName, string aValue)
        {
            // Each property change becomes one line, written as: tab, prefix, ":name", equals
            // sign, and the value in quotes. The value is not escaped.
            return SaveTextNode("\t" + myTextPreffix + ":" + aName + "=\"" + aValue + "\"\n");
        }



        /// <summary>
        /// Enregistre text node.
        /// </summary>
        /// <param name="aText"> Le Text. </param>
        /// <returns> <c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
        private bool SaveTextNode(string aText)
        {
            StreamWriter textWriter = null;
            bool bFlag = false;
            try
            {
                string logFilePath = GetLogFilePath(LogMode.Snap);
                if (!Directory.Exists(Path.GetDirectoryName(logFilePath))) Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                // The first write to a new file starts it with this log's full text header. The
                // requested line is then appended by reopening the file.
                if (!File.Exists(logFilePath))
                {
                    textWriter = File.CreateText(logFilePath);
                    textWriter.Write(GetTextNode());
                    textWriter.Close();
                }
                textWriter = File.AppendText(logFilePath);
                textWriter.Write(aText);
                bFlag = true;
            }
            catch { bFlag = false; }
            finally
            {
                if (textWriter != null) textWriter.Close();
            }
            return bFlag;
        }
    
        #endregion TextNodeMethods
        #region Declare Execution

        /// <summary>
        /// Définit Execution start.
        /// </summary>
        public void Declare_ExecutionStart()
        {
            // A fresh start clears the restart and end dates and resets progress to 0. The start
            // checkpoint is then logged, which in dynamic modes writes or saves.
            myExecutionStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionRestartDate = "";
            myExecutionEndDate = "";
            myExecutionState = Task.TaskExecutionState.Pending;
            myExecutionStatus = Task.TaskExecutionStatus.Processing;
            myExecutionProgressIndex = 0.00f;
            // The state is copied to the task before the checkpoint is added, so any dynamic save
            // already contains the new status.
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task started.", TaskResult.TaskResultCriticality.Low, "");
        }
    
        /// <summary>
        /// Définit Execution stop.
        /// </summary>
        public void Declare_ExecutionStop()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.Completed;
            // A normal stop fills progress up to the maximum; for example, with a maximum of 10,
            // the index becomes 10.
            myExecutionProgressIndex = myExecutionProgressMax;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task ended.", TaskResult.TaskResultCriticality.Low, "");
        }



        /// <summary>
        /// Définit Execution completion.
        /// </summary>
        public void Declare_ExecutionCompletion()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.Completed;
            myExecutionProgressIndex = myExecutionProgressMax;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task completed.", TaskResult.TaskResultCriticality.Low, "");
        }

        /// <summary>
        /// Définit Execution completion with nothing done.
        /// </summary>
        public void Declare_ExecutionCompletionWithNothingDone()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.NothingDone;
            myExecutionProgressIndex = myExecutionProgressMax;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task completed.", TaskResult.TaskResultCriticality.Low, "");
        }
    
        /// <summary>
        /// Définit Execution stop par exception.
        /// </summary>
        public void Declare_ExecutionStopByException()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.Stopped_Exception;
            // Stops by exception, error or user leave progress where it was, so a partial index
            // stays visible.
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task stopped by exception.", TaskResult.TaskResultCriticality.Low, "");
        }
        /// <summary>
        /// Définit Execution (Task) stop par erreur.
        /// </summary>
        public void Declare_ExecutionStopByError()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.Stopped_Error;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task stopped by error.", TaskResult.TaskResultCriticality.Low, "");
        }

        /// <summary>
        /// Définit Execution stop par utilisateur.
        /// </summary>
        public void Declare_ExecutionStopByUser()
        {
            myExecutionEndDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionState = Task.TaskExecutionState.Ended;
            myExecutionStatus = Task.TaskExecutionStatus.Stopped_User;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task stopped by user.", TaskResult.TaskResultCriticality.Low, "");
        }

        /// <summary>
        /// Définit Execution re-start.
        /// </summary>
        public void Declare_ExecutionReStart()
        {
            // A restart keeps the original start date and records the restart date separately. It
            // clears the end date and resets progress to 0.
            myExecutionRestartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionEndDate = "";
            myExecutionState = Task.TaskExecutionState.Pending;
            myExecutionStatus = Task.TaskExecutionStatus.Processing;
            myExecutionProgressIndex = 0.00f;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task re-started.", TaskResult.TaskResultCriticality.High, "");
        }
    
        /// <summary>
        /// Définit Execution resume.
        /// </summary>
        public void Declare_ExecutionResume()
        {
            myExecutionRestartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            myExecutionEndDate = "";
            myExecutionState = Task.TaskExecutionState.Pending;
            myExecutionStatus = Task.TaskExecutionStatus.Processing;
            myExecutionProgressIndex = 0.00f;
            SetTaskExecutionStatus();
            AddTaskCheckpoint("Task resumed.", TaskResult.TaskResultCriticality.High, "");
        }
    
        /// <summary>
        /// Sets a task execution status.
        /// </summary>
        private void SetTaskExecutionStatus()
        {
            // Mirrors the log's state, status and progress index onto the task definition so both
            // serialize the same values.
            if (myTask != null)
            {
                myTask.State = ExecutionState;
                myTask.Status = ExecutionStatus;
                myTask.CurrentIndex = myExecutionProgressIndex;
            }
        }

        #endregion Declare Execution
    }
}
