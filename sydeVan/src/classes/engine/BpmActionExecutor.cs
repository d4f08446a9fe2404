/*
 * Runs one queued execution order in the current application domain. The constructor loads the
 * project referenced by the order, moves the task log into that project's logs folder, and records
 * any setup failure as an error. Start then executes the profile's business task only if that log
 * holds no errors, and saves the log whenever an order was given. Status, progress and
 * remaining-time queries read the same task log, which Start may replace. Check validates a
 * profile against a project manager without running it.
 */
using System;
using System.Dynamic;
using System.Threading;

using cor_runtime_wdl.application.actions;
using raldelio.data.objects;
using raldelio.data.@global;
using raldelio.data.strings;
using raldelio.system.assembly;
using raldelio.system.tasks;
using raldelio.system.tracking;
using raldelio.data.references;

using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using pbl_bizLibBpm_blb.classes.tasks.runtime;

using cor_bizLibDatabase_blb.connectionKinds;
using cor_bizLibDatabase_blb.classes.instances;

using sydeVan.projects.bpm;

namespace sydeVan.classes.engine
{
    public class BpmActionExecutor
    {
        /// <summary>
        /// Shared by the queries and Start; rebuilt by the constructor and possibly replaced by the
        /// business task executor through its ref parameter.
        /// </summary>
        private TaskLog             vTaskLog;
        private Thread              vThread;
        private BpmActionExecutionOrder vOrder;

        /// <summary>
        /// Stays null when no order was given; Start only uses it when an order exists.
        /// </summary>
        private BpmProjectManager         vProjectManager;

        public Thread                     Thread 
        { 
            get { return vThread; } 
            set { vThread = value; } 
        }
        public TaskLog                    TaskLog 
        { 
            get { return vTaskLog; } 
            set { vTaskLog = value; } 
        }
        public BpmActionExecutionOrder    CurrentExecutionOrder
        { 
            get { return vOrder; } 
            set { vOrder = value; } 
        }

        /// <summary>
        /// A missing project or profile adds a VeryHigh error to the log, which later makes Start
        /// skip execution. A missing order also adds an error and ends setup, and Start then does
        /// nothing at all.
        /// </summary>
        public BpmActionExecutor(
            AppDomainPool                   aAppDomainPool, 
            BpmActionExecutionOrder         aExecutionOrder,
            TaskLog                         aTasklog,
            String                          aProjectRootFolderPath,
            String                          aExtensionRootFolderPath, 
            String                          aPrivateKey)
        {
            this.vTaskLog       = aTasklog == null ? new TaskLog() : aTasklog;
            this.vOrder         = aExecutionOrder;

            BpmActionProfile               vBpmActionProfile = null; 
            // -----------------
            // Setup TaskLog
            // -----------------
            this.vTaskLog                           = new TaskLog();
            
            // The title comes from the order, or "Unknown" when there is none, so the error below
            // still belongs to a named task.
            this.vTaskLog.Task                      = new Task { Title = aExecutionOrder != null ? aExecutionOrder.Title : new GlobalObjectAttribute("Unknown") };
            // -----------------
            // Check Data
            // -----------------
            if (aExecutionOrder == null)
            {
                this.vTaskLog.AddTaskError("Execution order missing.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl", "");
                return;
            }
            // -----------------
            // Setup the project
            // -----------------
            this.vProjectManager                    = new BpmProjectManager(aAppDomainPool, aPrivateKey, BpmProjectManager.DomainLoadingMode.CurrentDomain);
            this.vProjectManager.SetFolders(aProjectRootFolderPath, aExtensionRootFolderPath); 
            this.vProjectManager.UpdateBusinessModules(aExtensionRootFolderPath); 
            // ProjectReference.FilePath is the root-relative, lowercased path written when the
            // order was submitted, so the same root folder must be passed here.
            this.vProjectManager.LoadFile(aProjectRootFolderPath + vOrder.ProjectReference.FilePath, false, vTaskLog, true);
            if (this.vProjectManager.CurrentProject == null)
            {
                this.vTaskLog.AddTaskError("Could not retrieve project.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl", "");
                return;
            }

            vBpmActionProfile = aExecutionOrder.UserActionProfile;
            // -----------------
            // Update the tasklog folder
            // -----------------
            String folderPath   = this.vProjectManager.GetProjectLogsFolder();
            // The log is recreated inside the project logs folder; the load messages written so
            // far are carried into it.
            TaskLog lLoadTaskLog = this.vTaskLog;
            this.vTaskLog       = new TaskLog(folderPath, "*.log", TaskLog.LogMode.XmlDynamic);
            this.vTaskLog.AddTaskResults(lLoadTaskLog);

            // With a profile, the log is bound to it and setup ends with no error added; the error
            // below is reached only when the order carries no profile.
            if (vBpmActionProfile != null)
            {

                vBpmActionProfile.UpdateTaskLog(this.vTaskLog);
                return;
            }

            this.vTaskLog.AddTaskError("Action profile missing.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl", "");
        }

        public void                     SetCheckTimerInterval(Double aTimerInterval)
        {
        }
        
        public void                     SetSimultaneousBranchThreadMaximumNumber(Int32 aMaximumNumber)
        {
        }

        /// <summary>
        /// Validates without executing. A null profile, or one with neither a business task nor a
        /// workflow, gives an error. A business task must be resolvable by the project's Analyzer
        /// (a null Analyzer counts as unresolved), and its own Check results are added. A
        /// workflow-only profile yields an empty log. Exceptions are caught into the log rather
        /// than thrown.
        /// </summary>
        public static TaskLog           Check(
            BpmProjectManager                 aProjectManager, 
            BpmActionProfile                  aBpmActionProfile, 
            Boolean                         aIsReferenceObjectLoaded = true)
        {
            TaskLog aTasklog                        = new TaskLog(); 
            try
            {
                if (aBpmActionProfile == null)
                    aTasklog.AddTaskError("No action profile.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl", "");
                else 
                {
                    if((aBpmActionProfile.BusinessTask == null) && (aBpmActionProfile.Workflow == null))
                        aTasklog.AddTaskError("Business task and workflow missing in action profile.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl", "");
                    else if(aBpmActionProfile.BusinessTask != null)
                    {
                        RuntimeBusinessTask aRuntimeBusinessTask      = null; 
                        if(aProjectManager.Analyzer != null)
                            aRuntimeBusinessTask    = aProjectManager.Analyzer.RepairBusinessTask(aBpmActionProfile.BusinessTask, aIsReferenceObjectLoaded);
                        if (aRuntimeBusinessTask == null)
                            aTasklog.AddTaskError("Could not retrieve the business task.", TaskResult.TaskResultCriticality.VeryHigh, "zaltalia_base_wdl",
                                "Could not retrieve the specified business task in the business universe. Maybe a business library is missing or the task unique name is not correct.");
                        else 
                        {
                            aRuntimeBusinessTask.UpdateAbsolutePaths(aProjectManager.GetProjectFolder()); 
                            aTasklog.AddTaskResults(aRuntimeBusinessTask.Check()); 
                        }
                    }
                }
            }
            catch (Exception aEx)
            {
                aTasklog.AddTaskException(aEx, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            return aTasklog; 
        }

        public virtual TaskLog  GetTaskLog()
        {
            return vTaskLog;
        }

        /// <summary>
        /// Empty string when there is no log or no task.
        /// </summary>
        public virtual String   GetTaskStatus()
        {
            if (vTaskLog != null)
                if (vTaskLog.Task != null)
                    return vTaskLog.Task.Status.ToString();
            return "";
        }

        /// <summary>
        /// Integer percentage of CurrentIndex over MaximumIndex; for example, 3 of 8 gives 300 / 8
        /// = 37. Returns 0 until both indexes are positive, which also avoids dividing by zero.
        /// </summary>
        public virtual Int32    GetTaskProgressionValue()
        {
            if (vTaskLog != null)
                if (vTaskLog.Task != null)
                    if (vTaskLog.Task.MaximumIndex > 0 & vTaskLog.Task.CurrentIndex > 0)
                        return (Int32)(vTaskLog.Task.CurrentIndex * 100 / vTaskLog.Task.MaximumIndex);
            return 0;
        }

        /// <summary>
        /// aTimeSpan is the time elapsed so far. Total time is extrapolated linearly as elapsed ×
        /// MaximumIndex / CurrentIndex, and the elapsed part is subtracted. For example, 10 minutes
        /// elapsed at index 2 of 8 gives 40 minutes total and 30 remaining, formatted "00 00:30:00"
        /// as days, then hh:mm:ss. Before the first index the placeholder text is returned.
        /// </summary>
        public virtual String GetEstimatedRemainingTime(TimeSpan aTimeSpan)
        {
            if (vTaskLog != null)
                if (vTaskLog.Task != null)
                    if (vTaskLog.Task.CurrentIndex > 0)
                    {
                        float aCurrentSpan      = aTimeSpan.Ticks;
                        float aEstimatedSpan    = aTimeSpan.Ticks * vTaskLog.Task.MaximumIndex / (float)vTaskLog.Task.CurrentIndex;
                        
                        TimeSpan aRestTime      = new TimeSpan((Int64)(aEstimatedSpan - aCurrentSpan));

                        return aRestTime.ToString("dd") + " " + aRestTime.ToString("hh") + ":" + aRestTime.ToString("mm") + ":" + aRestTime.ToString("ss");
                    }
            return "<Unknwon>";
        }

        /// <summary>
        /// Path of the XmlDynamic log file, or an empty string without a log.
        /// </summary>
        public virtual String   GetTaskLogFilePath()
        {
            if (this.vTaskLog != null)
                return this.vTaskLog.GetLogFilePath(TaskLog.LogMode.XmlDynamic);
            return "";
        }

        /// <summary>
        /// Does nothing without an order. Errors already in the log, such as a project or profile
        /// that could not be loaded, skip execution, but the log is saved either way.
        /// </summary>
        public void Start()
        {
            if (vOrder != null)
            {
                if (!vTaskLog.HasTaskErrorsOrExceptions())
                {
                    try
                    {
                        // Database connections and the executor share the project manager's script
                        // interpreter, business universe and data context.
                        DynamicDbConnectionManager aDbConnectionManager = new DynamicDbConnectionManager(this.vProjectManager.ScriptInterpreter);
                        BusinessTaskExecutor        aBusinessTaskExecutor = new BusinessTaskExecutor(this.vProjectManager.ScriptInterpreter, aDbConnectionManager, this.vProjectManager.BusinessUniverse, this.vProjectManager.DataContext);

                        if (vOrder.UserActionProfile != null)
                        {
                            vOrder.UserActionProfile.UpdateTaskLog(this.vTaskLog); 
                            // Only a profile with a business task is executed here; a
                            // workflow-only profile ends without execution.
                            if(vOrder.UserActionProfile.BusinessTask != null)
                            {
                                RuntimeBusinessTask aRuntimeBusinessTask      = null; 
                                if(this.vProjectManager.Analyzer != null)
                                    aRuntimeBusinessTask    = this.vProjectManager.Analyzer.RepairBusinessTask(vOrder.UserActionProfile.BusinessTask, true); 
                                aRuntimeBusinessTask.UpdateAbsolutePaths(this.vProjectManager.GetProjectFolder());
                                // The log is passed by ref, so the next line reads the Task of
                                // whatever log the executor leaves in vTaskLog.
                                aBusinessTaskExecutor.Execute(aRuntimeBusinessTask, ref this.vTaskLog);
                                // Copying the business task's CurrentIndex is what
                                // GetTaskProgressionValue and GetEstimatedRemainingTime later
                                // read.
                                this.vTaskLog.Task.CurrentIndex = vOrder.UserActionProfile.BusinessTask.CurrentIndex;
                            }
                        }
                    }
                    catch (Exception aEx)
                    {
                        // The stop is declared before the exception is logged; both go to the
                        // current vTaskLog, which the final save then writes.
                        this.vTaskLog.Declare_ExecutionStopByException(); 
                        this.vTaskLog.AddTaskException(aEx, TaskResult.TaskResultCriticality.VeryHigh, "");
                    }
                }
                this.vTaskLog.SaveXmlRoot();
            }
        }

        public void Stop()
        {
            // Only marks the log as stopped by the user; it neither touches vThread nor waits for
            // Start.
            this.vTaskLog.Declare_ExecutionStopByUser(); 
        }
    }
}
