using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.system.tasks;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.classes.instances;
using cor_runtime_wdl.application.options;
using cor_runtime_wdl.application.system;

namespace cor_runtime_wdl.application
{
    /// <summary>
    /// Handles a tick of a local application's check timer; setting aIsRestarted starts the
    /// timer again for the next tick.
    /// </summary>
    public delegate void OnTimerTickHandler(TaskLog aTaskLog, ref bool aIsRestarted);

    /// <summary>
    /// A long running application on this machine (the BPM engine): after its start, a check
    /// timer ticks every CheckDelay_h/_m/_s of its dynamic options, and after each tick the
    /// application writes its acknowledgement, which other applications read to see it is alive.
    /// Under the "ECM_MAIN_RP" repository, with the instance name in lower case:
    ///   settings\bpmEngines\INSTANCE_settings.xml   its dynamic options (written with the
    ///                                                defaults when missing, re-read each tick)
    ///   runtime\bpmEngines\INSTANCE.ack              its acknowledgement: an object detail with
    ///                                                "state", "status", "lastTickDate" and what
    ///                                                CustomAckLog adds
    /// </summary>
    public class LocalApplicationManager : ApplicationManager
    {
        protected const string LocalApplicationFolderName = "bpmEngines";

        protected Timer myCheckTimer = new Timer(60000);
        protected ApplicationOptionStatement myDynamicOptionStatement = new ApplicationOptionStatement();

        private Task.TaskExecutionStatus myExecutionStatus = Task.TaskExecutionStatus.None;
        private Task.TaskExecutionState myExecutionState = Task.TaskExecutionState.None;
        private readonly object myTickLock = new object();

        public event OnTimerTickHandler OnTimerTicked;

        public LocalApplicationManager(string aAppFolderPath, RuntimeMode aRuntimeMode, ApplicationOptionStatement aOptionStatement = null, List<InformationReferenceSourceKind> someDictionaryLoadingSources = null, string aRoamingAppFolderPath = null, string aApplicationFileName = null)
            : base(aAppFolderPath, aRuntimeMode, aOptionStatement, someDictionaryLoadingSources, aRoamingAppFolderPath, aApplicationFileName)
        {
            myCheckTimer.Elapsed += CheckTimer_Elapsed;
        }

        public Task.TaskExecutionStatus ExecutionStatus
        {
            get { return myExecutionStatus; }
            set { myExecutionStatus = value; }
        }

        private string GetSettingsFilePath()
        {
            return GetRepositoryFolderPath() + "settings\\" + LocalApplicationFolderName + "\\" + ApplicationInstanceName.ToLower() + "_settings.xml";
        }

        private string GetAckFilePath()
        {
            return GetRepositoryFolderPath() + "runtime\\" + LocalApplicationFolderName + "\\" + ApplicationInstanceName.ToLower() + ".ack";
        }

        /// <summary>
        /// The "ECM_MAIN_RP" folder; the logs folder when the data modules name none.
        /// </summary>
        private string GetRepositoryFolderPath()
        {
            string lPath = DataModuleDictionary.GetInstancePath("ECM_MAIN_RP");
            return lPath == DataModuleDictionary.GetNoneInstancePath() ? GetLogsFolderPath() : lPath;
        }

        /// <summary>
        /// Loads the application, then its dynamic options.
        /// </summary>
        protected override TaskLog Load()
        {
            TaskLog lTaskLog = base.Load();
            if (IsLoadCompleted == false)
                return lTaskLog;

            if (!File.Exists(GetSettingsFilePath()))
                GetDefaultDynamicOptions().SaveXml(GetSettingsFilePath());
            LoadDynamicOptions(lTaskLog);
            return lTaskLog;
        }

        private void LoadDynamicOptions(TaskLog aTaskLog)
        {
            ApplicationOptionStatement lOptionStatement = ApplicationOptionStatement.Load(GetSettingsFilePath(), false, aTaskLog);
            if (lOptionStatement != null)
                myDynamicOptionStatement = lOptionStatement;
            UpdateDynamicOptions();
        }

        /// <summary>
        /// Sets the check timer from CheckDelay_h, CheckDelay_m and CheckDelay_s; a missing or
        /// unreadable hour or second count is 0, a missing minute count 1, and no delay at all
        /// one minute.
        /// </summary>
        protected virtual void UpdateDynamicOptions()
        {
            int lHours = ReadCount("CheckDelay_h", 0);
            int lMinutes = ReadCount("CheckDelay_m", 1);
            int lSeconds = ReadCount("CheckDelay_s", 0);
            TimeSpan lDelay = new TimeSpan(lHours, lMinutes, lSeconds);
            if (lDelay.Ticks <= 0)
                lDelay = new TimeSpan(0, 1, 0);
            myCheckTimer.Interval = lDelay.TotalMilliseconds;
        }

        private int ReadCount(string aName, int aDefaultValue)
        {
            int lValue;
            string lText = myDynamicOptionStatement.GetAttributeStringValue(aName);
            return lText != "" && Int32.TryParse(lText, out lValue) ? lValue : aDefaultValue;
        }

        /// <summary>
        /// The dynamic options written when the application has none: a check every minute.
        /// </summary>
        protected virtual ApplicationOptionStatement GetDefaultDynamicOptions()
        {
            ApplicationOptionStatement lOptionStatement = new ApplicationOptionStatement();
            lOptionStatement.AddAttribute("CheckDelay_h", 0, ObjectAttributeValueType.Number);
            lOptionStatement.AddAttribute("CheckDelay_m", 1, ObjectAttributeValueType.Number);
            lOptionStatement.AddAttribute("CheckDelay_s", 0, ObjectAttributeValueType.Number);
            return lOptionStatement;
        }

        /// <summary>
        /// Adds the application's own values to the acknowledgement.
        /// </summary>
        protected virtual void CustomAckLog(ObjectDetail aOptionDetail)
        {
        }

        public override bool Start()
        {
            if (!base.Start())
                return false;
            myExecutionState = Task.TaskExecutionState.Pending;
            WriteAck();
            myCheckTimer.Start();
            return true;
        }

        public override void Stop()
        {
            myCheckTimer.Stop();
            lock (myTickLock)
            {
                myExecutionState = Task.TaskExecutionState.None;
                myExecutionStatus = Task.TaskExecutionStatus.Stopped_User;
                WriteAck();
            }
            base.Stop();
        }

        private void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool lIsRestarted = false;
            // Stopped during the tick: the handler says whether it goes on (with AutoReset off,
            // setting Interval would start the timer again).
            myCheckTimer.Stop();
            lock (myTickLock)
            {
                if (myExecutionState != Task.TaskExecutionState.Pending)
                    return;
                try
                {
                    LoadDynamicOptions(TaskLog);
                    OnTimerTicked?.Invoke(TaskLog, ref lIsRestarted);
                }
                catch (Exception lException)
                {
                    TaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.VeryHigh, "", "Tick of the application '" + ApplicationInstanceName + "'.");
                }
                WriteAck();
                if (lIsRestarted)
                    myCheckTimer.Start();
            }
        }

        /// <summary>
        /// Writes the acknowledgement file.
        /// </summary>
        private void WriteAck()
        {
            ObjectDetail lAck = new ObjectDetail();
            lAck.AddAttribute("state", myExecutionState.ToString(), ObjectAttributeValueType.Text);
            lAck.AddAttribute("status", myExecutionStatus.ToString(), ObjectAttributeValueType.Text);
            lAck.AddAttribute("lastTickDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ObjectAttributeValueType.Text);
            try
            {
                CustomAckLog(lAck);
            }
            catch (Exception lException)
            {
                TaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.High, "", "Acknowledgement of the application '" + ApplicationInstanceName + "'.");
            }
            lAck.SaveXml(GetAckFilePath());
        }
    }
}
