/*
 * Runs a long-lived host application that polls for BPM execution orders on the base class timer
 * and runs each order on its own thread through a BpmActionExecutor. On each tick it drops
 * executors whose thread has stopped, pushes the current timer interval and branch limit to the
 * rest, and sets the engine status from how many remain. It then fetches one order and starts an
 * executor if fewer than the thread limit are running. Load builds the order handler that the tick
 * path uses, UpdateDynamicOptions reads both limits, and Stop and StopActionExecutor abort
 * executor threads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using cor_runtime_wdl.application;
using cor_runtime_wdl.application.system;
using cor_runtime_wdl.application.options;
using raldelio.system.tracking;
using raldelio.system.tasks;
using pbl_bizLibBpm_blb.classes.actions;
using raldelio.system.script;

namespace sydeVan.classes.engine
{
    /// <summary>
    /// [Distributed System Kernel] The distributed system kernel is a long 
    ///  running process that run action execution detached from other 
    ///  applications.
    /// </summary>
    public class BpmEngine : LocalApplicationManager
    {
        /// <summary>
        /// Upper bound on executors running at once. It is compared with myActionExecutors.Count
        /// before an order is fetched, and it falls back to 1 when the option is empty or not an
        /// integer.
        /// </summary>
        int mySimultaneousThreadMaximumNumber = 1;
        /// <summary>
        /// Given to every executor when it is created and again on every tick, so a changed option
        /// reaches executors that are already running.
        /// </summary>
        int mySimultaneousBranchThreadMaximumNumber = 1;
        /// <summary>
        /// Executors whose threads were started here. The count of this list decides whether a new
        /// order may be fetched, so stopped entries must be pruned for new work to start.
        /// </summary>
        List<BpmActionExecutor> myActionExecutors = new List<BpmActionExecutor>();

        #region Implementation of Application

        #region Properties

        /// <summary>
        /// Null until Load completes, and LoadNextOrderAndCreateBpmActionExecutor calls it whenever
        /// a thread slot is free.
        /// </summary>
        ActionOrderHandler  myActionOrderHandler;
        string myRuntimeFolderPath;
        string myProjectsFolderPath;
        string myExtensionsFolderPath;

        public List<BpmActionExecutor> ActionExecutors
        {
            get
            {
                return myActionExecutors;
            }

            set
            {
                myActionExecutors = value;
            }
        }

        public int MaximumItemNumber
        {
            get
            {
                return myMaximumItemNumber;
            }

            set
            {
                myMaximumItemNumber = value;
            }
        }

        /// <summary>
        /// Private key
        /// </summary>
        string myPrivateKey = "";

        /// <summary>
        /// The maximum items within a project
        /// </summary>
        int myMaximumItemNumber = -1;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmEngine"/> class.
        /// </summary>
        public BpmEngine(string aAppFolderPath, RuntimeMode aRuntimeMode, string aPrivateKey, ApplicationOptionStatement aOptionStatement = null, List<raldelio.data.references.InformationReferenceSourceKind> someDictionaryLoadingSources = null, string aRoamingAppFolderPath = null, string aApplicationFileName = null) : base(aAppFolderPath, aRuntimeMode, aOptionStatement, someDictionaryLoadingSources, aRoamingAppFolderPath, aApplicationFileName)
        {
            // Handed unchanged to every executor that LoadNextOrderAndCreateBpmActionExecutor
            // creates.
            myPrivateKey = aPrivateKey;

            // With this handler attached, pruning, status updates and order polling all run on
            // each tick of the base class timer.
            this.OnTimerTicked += new OnTimerTickHandler(OnTimerTick);
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Called when [timer tick].
        /// 
        /// Removes the finished executors, updates the execution status and 
        ///  starts the next execution order when a thread is available.
        /// </summary>
        public void OnTimerTick(TaskLog aTaskLog, ref bool aIsRestarted)
        {
            //Loop, remove execution thread is finished
            for (int i = 0; i < myActionExecutors.Count; i++)
            {
                // An index loop is used because items are removed during the walk. Decrementing i
                // after Remove makes the loop re-check the slot that the next item shifted into:
                // with three executors where index 0 has stopped, i goes to -1 and then to 0, so
                // the former index 1 is checked next.
                BpmActionExecutor lActionExecutor = myActionExecutors[i];
                if (lActionExecutor.Thread.ThreadState == ThreadState.Stopped)
                {
                    myActionExecutors.Remove(lActionExecutor);
                    i = i - 1;
                    continue;
                }

                // Each surviving executor is refreshed every tick, so changed timer or branch
                // settings apply without restarting it.
                lActionExecutor.SetCheckTimerInterval(myCheckTimer.Interval);
                lActionExecutor.SetSimultaneousBranchThreadMaximumNumber(mySimultaneousBranchThreadMaximumNumber);
            }

            //Check action executor
            if (myActionExecutors.Count > 0)
            {
                // The status is set from the executors left after pruning and before this tick may
                // start one, so an executor started now shows as Processing only from the next
                // tick.
                ExecutionStatus = Task.TaskExecutionStatus.Processing;
            }
            else
            {
                ExecutionStatus = Task.TaskExecutionStatus.Queueing;
            }

            //Load order and start to execute
            LoadNextOrderAndCreateBpmActionExecutor();

            //Set the value
            aIsRestarted = true;
        }

        #endregion

        #region Methods


        /// <summary>
        /// Loads this instance.
        /// </summary>
        protected override TaskLog Load()
        {
            // Folder paths and the handler are set only when the base load reports completion.
            // Otherwise the base log is returned and the handler stays null.
            TaskLog lLoadTaskLog = base.Load();
            if (IsLoadCompleted == false)
            {
                return lLoadTaskLog;
            }

            //Set the folder path
            myRuntimeFolderPath = DataModuleDictionary.GetInstancePath("ECM_MAIN_RP") + "runtime\\bpmEngines\\";
            // All three folders share the same instance root. The runtime folder goes only to the
            // order handler, while the projects and extensions folders are also passed to every
            // executor.
            myProjectsFolderPath = DataModuleDictionary.GetInstancePath("ECM_MAIN_RP") + "projects\\";
            myExtensionsFolderPath = DataModuleDictionary.GetInstancePath("ECM_MAIN_RP") + "extensions\\";

            myActionOrderHandler = new ActionOrderHandler(myRuntimeFolderPath, myProjectsFolderPath, base.ApplicationInstanceName);

            return lLoadTaskLog;
        }

        /// <summary>
        /// Updates the dynamic options.
        /// 
        /// Parse the following values in the option:
        ///		SimultaneousThreadMaximumNumber
        ///		SimultaneousBranchThreadMaximumNumber
        /// </summary>
        protected override void UpdateDynamicOptions()
        {
            // Base options are parsed first. Both limits are then re-read on every call, so an
            // option that becomes empty or non-numeric resets its limit to 1.
            base.UpdateDynamicOptions();

            //Get value
            {
                string lValueText = myDynamicOptionStatement.GetAttributeStringValue("SimultaneousThreadMaximumNumber", DataExpressionKind.Literal, null, null);
                switch (lValueText)
                {
                    case "":
                        mySimultaneousThreadMaximumNumber = 1;
                        break;
                    default:
                        // TryParse stores the parsed number, or 0 on failure before the fallback
                        // sets 1. For example, "4" gives 4 and "abc" gives 1, but "0" or "-2" are
                        // kept as they are. A limit of 0 or less means count < limit never holds,
                        // so no new executor is started.
                        if (int.TryParse(lValueText, out mySimultaneousThreadMaximumNumber) == false)
                        {
                            mySimultaneousThreadMaximumNumber = 1;
                        }
                        break;
                }

                // The same parsing rule applies to the branch limit. Although the defaults below
                // set it to 2, an empty value here still resolves to 1.
                lValueText = myDynamicOptionStatement.GetAttributeStringValue("SimultaneousBranchThreadMaximumNumber", DataExpressionKind.Literal, null, null);
                switch (lValueText)
                {
                    case "":
                        mySimultaneousBranchThreadMaximumNumber = 1;
                        break;
                    default:
                        if (int.TryParse(lValueText, out mySimultaneousBranchThreadMaximumNumber) == false)
                        {
                            mySimultaneousBranchThreadMaximumNumber = 1;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Gets the default dynamic options.
        /// </summary>
        /// <returns></returns>
        protected override ApplicationOptionStatement GetDefaultDynamicOptions()
        {
            // Defaults added on top of the base options: one executor at a time and two branch
            // threads.
            ApplicationOptionStatement lOptionStatement = base.GetDefaultDynamicOptions();
            lOptionStatement.AddAttribute("SimultaneousThreadMaximumNumber", 1, raldelio.data.objects.ObjectAttributeValueType.Number);
            lOptionStatement.AddAttribute("SimultaneousBranchThreadMaximumNumber", 2, raldelio.data.objects.ObjectAttributeValueType.Number);
            return lOptionStatement;
        }

        /// <summary>
        /// Customs the ack log.
        /// </summary>
        /// <param name="aOptionDetail">A option detail.</param>
        protected override void CustomAckLog(raldelio.data.objects.ObjectDetail aOptionDetail)
        {
            // Without an option detail, nothing is reported.
            if (aOptionDetail == null)
            {
                return;
            }

            // A single "pendingJobs" text attribute collects one value for each executor that has
            // a task log.
            raldelio.data.objects.ObjectAttribute lElement = aOptionDetail.AddAttribute(new raldelio.data.objects.ObjectAttribute("pendingJobs", raldelio.data.objects.ObjectAttributeValueType.Text));

            // Loop each executor
            foreach (var lExecuter in ActionExecutors)
            {
                // validate
                if (lExecuter == null)
                {
                    continue;
                }
                if (lExecuter.TaskLog == null)
                {
                    continue;
                }
                
                // Get data
                try
                {
                    // Each value has the form id*progressIndex*progressMax*logPath, with an empty
                    // id when the log has no task; for example, order "ord1" at step 3 of 10 gives
                    // "ord1*3*10*" followed by its log path. An exception while building one entry
                    // skips only that executor.
                    string lData = ((lExecuter.TaskLog.Task == null) ? "" : lExecuter.TaskLog.Task.Id)
                        + "*" + lExecuter.TaskLog.ExecutionProgressIndex.ToString()
                        + "*" + lExecuter.TaskLog.ExecutionProgressMax.ToString()
                        + "*" + lExecuter.TaskLog.GetLogFilePath(TaskLog.LogMode.XmlDynamic);

                    // Add
                    lElement.AddValue(lData);
                }
                catch
                {
                }
            }
        }


        #region Private methods


        /// <summary>
        /// Loads the next order and create bpm action executor.
        /// </summary>
        void LoadNextOrderAndCreateBpmActionExecutor()
        {
            //Get self count
            int lActionExecutorCount = myActionExecutors.Count;

            //Check parallel thread is busy currently
            if (lActionExecutorCount < mySimultaneousThreadMaximumNumber)
            {
                //Load next execution order
                BpmActionExecutionOrder lExecutionOrder = null;
                // The fetch results are merged into the engine log whether or not an order was
                // found. A null order means nothing is queued, so no executor is created this
                // tick.
                TaskLog lFindResults = myActionOrderHandler.GetFirstExecutionOrder(out lExecutionOrder);
                TaskLog.AddTaskResults(lFindResults);
                if (lExecutionOrder == null)
                {
                    return;
                }

                //Execute the action
                TaskLog.AddTaskMessage("Executing order (ID='" + lExecutionOrder.Id + "').", TaskResult.TaskResultCriticality.VeryHigh, "ptf_bpmEngineService_wda");

                //Create action executor
                BpmActionExecutor lBpmActionExecutor = new BpmActionExecutor(AppDomainPool, lExecutionOrder, TaskLog, myProjectsFolderPath, myExtensionsFolderPath, myPrivateKey);
                // The executor starts with the current interval and branch limit, and the tick
                // loop keeps them in sync afterwards.
                lBpmActionExecutor.SetCheckTimerInterval(myCheckTimer.Interval);
                lBpmActionExecutor.SetSimultaneousBranchThreadMaximumNumber(mySimultaneousBranchThreadMaximumNumber);
                
                //Start
                Thread lNewThreadObject = new Thread(lBpmActionExecutor.Start);
                // The thread is attached before the executor is listed, so the tick loop's
                // ThreadState check and Stop's Abort find it on executors added here.
                lBpmActionExecutor.Thread = lNewThreadObject;

                // The executor is listed before its thread starts, so the next tick counts it. A
                // thread that ends quickly is pruned as Stopped on a later tick.
                myActionExecutors.Add(lBpmActionExecutor);
                lNewThreadObject.Start();
            }
        }

        #endregion

        #endregion

        #endregion

        #region Functions for managing started executors

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Start()
        {
            // The task and engine status are set to Queueing only when the base start succeeds.
            bool lResult = base.Start();

            if (lResult == true)
            {
                //Change to ready
                TaskLog.Task.Status = Task.TaskExecutionStatus.Queueing;
                ExecutionStatus = Task.TaskExecutionStatus.Queueing;

                //Console
                Console.WriteLine("Started");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public override void Stop()
        {
            //Loop, remove execution thread is finished
            foreach (BpmActionExecutor lActionExecutor in myActionExecutors)
            {
                // Each executor is asked to stop and its thread is aborted, and only then does the
                // base stop run.
                lActionExecutor.Stop();
                lActionExecutor.Thread.Abort();
            }

            base.Stop();

            //Console
            Console.WriteLine("Stopped");
        }

        public void StopActionExecutor(string aExecutionOrderId)
        {
            // Matches the order id with ToLower on both sides, so case is ignored;
            // aExecutionOrderId must not be null. Executors without an order or id are skipped,
            // and only the first match is affected.
            var lExecutor = myActionExecutors.Where(a => a.CurrentExecutionOrder != null && a.CurrentExecutionOrder.Id != null && a.CurrentExecutionOrder.Id.ToLower() == aExecutionOrderId.ToLower()).FirstOrDefault();

            if (lExecutor == null)
            {
                return;
            }

            // Only the thread is aborted. The executor stays in the list until a later tick sees
            // its thread as Stopped and removes it.
            if (lExecutor.Thread == null)
            {
                return;
            }

            lExecutor.Thread.Abort();
        }

        #endregion
    }
}
