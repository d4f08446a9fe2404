/*
 * Checks one table file and writes the findings to a report: Process passes the input file, the
 * report path and the line limit to TableDocumentHandler.CheckDocument. It then marks the task's
 * output attribute as a text-table check report linked to the checked file. A missing report file,
 * a missing or non-single input, or no execution connection manager makes Process return early
 * without declaring completion or a stop.
 */
using System;
using raldelio.system.tasks;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.@global;
using raldelio.system.tracking;
using raldelio.data.repository;
using garbeRen.classes.documents.handlers;


namespace garbeRen.tasks
{
    [Serializable()]
    public class Ecm_CheckTableFile: RuntimeBusinessTask
    {
        private RepositoryFile myInputFile { get; set; }
        /// <summary>
        /// Defaults to -1 and is handed unchanged to CheckDocument as the line limit.
        /// </summary>
        private int myMaximumLineNumber = -1;
        private RepositoryFile myOutputReportFile { get; set; }
        
        

        public RepositoryFile InputFile
        {
            get
            {
                return myInputFile;
            }
            set
            {
                myInputFile = value;
            }
        }

        public int MaximumLineNumber
        {
            get
            {
                return myMaximumLineNumber;
            }
            set
            {
                myMaximumLineNumber = value;
            }
        }

        public RepositoryFile OutputReportFile
        {
            get
            {
                return myOutputReportFile;
            }
            set
            {
                myOutputReportFile = value;
            }
        }

        public override TaskLog CustomCheck()
        {
            return new TaskLog();
        }
        protected override void Process(ref TaskLog aTaskLog)
        {
            base.Process(ref aTaskLog);
            if (myOutputReportFile == null) //Global checks
            {
                return;
            }
            // Only a single file is checked; container inputs holding several files are left
            // alone.
            if (myInputFile == null || myInputFile.ObjectKind != InformationCarrier.InformationCarrierObjectKind.Single)
            {
                return;
            }
            
            if (myExecutionDynamicDbConnectionManager != null)
            {
                try
                {
                    // Check findings go into aTaskLog through the ref parameter; only a thrown
                    // exception skips the output tagging below.
                    TableDocumentHandler.CheckDocument(myOutputReportFile.GetPath(), myInputFile, ref aTaskLog, myMaximumLineNumber);
                    ObjectAttribute outputReportAttribute = GetOutputWithName("OutputReportFile");
                    if (outputReportAttribute != null && outputReportAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile)
                    {
                        // The kind name and the checkedFile attribute are set only when the output
                        // is carried as a repository file, so other carrier kinds keep their
                        // setup.
                        outputReportAttribute.InformationKindUniqueName = "ECM_Generic$Report_CheckTextTable";
                        outputReportAttribute.PropertyStatement.AddAttribute("checkedFile", myInputFile, ObjectAttributeValueType.Object);

                    }
                    
                    aTaskLog.Declare_ExecutionCompletion();
                }
                catch (Exception ex)
                {
                    // Any exception from the check or the tagging is logged as high criticality
                    // and ends the task as stopped by exception.
                    aTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
                    aTaskLog.Declare_ExecutionStopByException();
                }
            }
        }
    }
}
