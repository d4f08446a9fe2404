/*
 * Converts each table file matched by the source into a new table file at the destination. For
 * every input path, Process loads the file into a data reader with TableDocumentHandler and builds
 * the output name from the destination's file name or filter pattern. It then writes the rows with
 * CreateDocument using the destination configuration. Each file's messages go into their own log,
 * are tagged with the input and output paths and are merged into the task log, so one failing file
 * does not stop the others. Nothing runs without an execution connection manager.
 */
using System;
using System.Linq;
using raldelio.system.tasks;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.@global;
using raldelio.system.tracking;
using raldelio.data.repository;
using garbeRen.informationKinds.schemas;
using garbeRen.classes.documents.handlers;
using System.Data.Common;
using cor_bizLibStandard_blb.connectionKinds;


namespace garbeRen.tasks
{
    [Serializable()]
    public class Ecm_ETLTableFileToTableFile: RuntimeBusinessTask
    {


        private RepositoryFile mySourceFile { get; set; }

        private RepositoryFile myDestinationFile { get; set; }

        private OperationRuleSet_DataMapping_TextTable myMappingStatement { get; set; }

        /// <summary>
        /// Defaults to -1 and is handed unchanged to LoadDocument for every input file.
        /// </summary>
        private int myMaximumLineNumber = -1;

        public RepositoryFile SourceFile
        {
            get
            {
                return mySourceFile;
            }
            set
            {
                mySourceFile = value;
            }
        }
        public RepositoryFile DestinationFile
        {
            get
            {
                return myDestinationFile;
            }
            set
            {
                myDestinationFile = value;
            }
        }
        public OperationRuleSet_DataMapping_TextTable MappingStatement
        {
            get
            {
                return myMappingStatement;
            }
            set
            {
                myMappingStatement = value;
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



        public override TaskLog CustomCheck()
        {
            return new TaskLog();
        }
        /// <summary>
        /// Only refreshes properties from the attribute values; no other state is touched.
        /// </summary>
        public override void Repair()
        {
            UpdateInputPropertiesFromInputValues();
            UpdateNonValueOutputPropertiesFromOutputValues();
        }
        protected override void Process (ref TaskLog aTaskLog)
        {
            base.Process(ref aTaskLog);
            if (myExecutionDynamicDbConnectionManager != null)
            {          
                try
                {
                    string[] inputFilePaths = null;
                    string outputFilePath = "";
                    string outputFileName = "";

                    inputFilePaths = RepositoryConnectionManager.GetFilePaths(mySourceFile).ToArray();
                    int internalProgressIndexStep = 0;
                    if (inputFilePaths.Count() > 0)
                    {
                        // Ninety progress points are split evenly in integer steps: 3 files give
                        // 30 each, added as two halves of 15. With more than 90 files the step is
                        // 0 and progress does not move.
                        internalProgressIndexStep = (100 - 2 * 5) / inputFilePaths.Count();
                    }
                    int outputFileIndex = 0;
                    foreach (string inputFilePath in inputFilePaths)
                    {
                        TaskLog writingLog = new TaskLog();
                        try
                        {
                            // Each input becomes its own repository file that shares the source's
                            // configuration and property statement, so every file is read with the
                            // same settings.
                            RepositoryFile inputFile = new RepositoryFile(inputFilePath);
                            inputFile.Configuration = mySourceFile.Configuration;
                            inputFile.PropertyStatement = mySourceFile.PropertyStatement;
                            outputFileIndex += 1;
                            // Load problems go into writingLog, which then makes the writing step
                            // below be skipped.
                            DbDataReader iDataReader = TableDocumentHandler.LoadDocument(inputFile, ref writingLog, myMaximumLineNumber);
                            this.CurrentIndex += internalProgressIndexStep/2;
                            if (myDestinationFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Single)
                            {
                                // A single destination supplies the name pattern from its own file
                                // name, and the output goes into the same folder.
                                outputFileName = System.IO.Path.GetFileName(myDestinationFile.GetPath());
                                // Each step lowercases the whole name, so the output name is
                                // lowercase. Example: "Result_%FileIndex().%FileExtension()" for
                                // the second input with a detected ".csv" extension gives
                                // "result_2.csv".
                                outputFileName = outputFileName.ToLower().Replace("%filename()", System.IO.Path.GetFileNameWithoutExtension(inputFilePath));
                                outputFileName = outputFileName.ToLower().Replace("%fileextension()", TableDocumentHandler.DetectFileExtension(myDestinationFile).Replace(".", ""));
                                outputFileName = outputFileName.ToLower().Replace("%fileindex()", outputFileIndex.ToString());
                                outputFileName = outputFileName.ToLower().Replace("%timestamp()", DateTime.Now.ToString("yyyyMMddHHmmss"));
                                outputFilePath = System.IO.Path.GetDirectoryName(myDestinationFile.GetPath()) + @"\" + outputFileName;
                            }
                            else if (myDestinationFile.ObjectKind == InformationCarrier.InformationCarrierObjectKind.MultipleInContainer)
                            {
                                // For a container the pattern comes from its filter, and the
                                // output path is the container path joined directly with the name.
                                outputFileName = System.IO.Path.GetFileName(myDestinationFile.Filter);
                                outputFileName = outputFileName.ToLower().Replace("%filename()", System.IO.Path.GetFileNameWithoutExtension(inputFilePath));
                                outputFileName = outputFileName.ToLower().Replace("%fileextension()", TableDocumentHandler.DetectFileExtension(myDestinationFile).Replace(".", ""));
                                outputFileName = outputFileName.ToLower().Replace("%fileindex()", outputFileIndex.ToString());
                                outputFileName = outputFileName.ToLower().Replace("%timestamp()", DateTime.Now.ToString("yyyyMMddHHmmss"));
                                outputFilePath = myDestinationFile.GetPath() + outputFileName;
                            }
                            if (!writingLog.HasTaskErrorsOrExceptions())
                            {
                                RepositoryFile outputFile = new RepositoryFile(outputFilePath);
                                outputFile.Configuration = myDestinationFile.Configuration;
                                outputFile.PropertyStatement = myDestinationFile.PropertyStatement;
                                if (!writingLog.HasTaskErrorsOrExceptions())
                                {
                                    // The destination's property statement is passed along with
                                    // the reader that holds the loaded rows.
                                    writingLog.AddTaskResults(TableDocumentHandler.CreateDocument(outputFile, myDestinationFile.PropertyStatement, iDataReader));
                                }
                            }
                            myExecutionDynamicDbConnectionManager.Close();
                            if (!writingLog.HasTaskErrorsOrExceptions())
                            {
                                // The success message is added only when no error or exception was
                                // logged for this file.
                                writingLog.AddTaskMessage("File correctly transformed.", TaskResult.TaskResultCriticality.Low, "", "Table file correctly transformed.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception for one file stays in that file's log, and the loop
                            // continues with the next file.
                            writingLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
                        }
                        // One detail object is shared by every result of this file, so all of them
                        // show the same input and output paths.
                        BasicObjectDetail iBasicObjectDetail = new BasicObjectDetail();
                        iBasicObjectDetail.AddAttribute("InputFilePath", inputFilePath);
                        iBasicObjectDetail.AddAttribute("OutputFilePath", outputFilePath);
                        foreach (TaskResult taskResult in writingLog.TaskResults)
                        {
                            taskResult.Detail = iBasicObjectDetail;
                        }
                        aTaskLog.AddTaskResults(writingLog);
                        this.CurrentIndex += internalProgressIndexStep/2;
                        aTaskLog.SetExecutionProgressIndex(this.CurrentIndex);
                    }
                    // Completion is declared once all inputs have been tried, whatever their
                    // individual results.
                    aTaskLog.Declare_ExecutionCompletion();
                }
                catch (Exception ex)
                {
                    // Only errors outside the per-file loop, such as listing input paths, reach
                    // here.
                    aTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
                    aTaskLog.Declare_ExecutionStopByException();
                }
            }
        }
    }
}
