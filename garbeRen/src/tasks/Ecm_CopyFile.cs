/*
 * Copies every file matched by a source repository file to a destination, one file at a time,
 * through two repository connections. Process first lists the source paths and works out each
 * destination name and path, then pulls each file from the source connection. For a local
 * destination the pull writes straight into the destination folder; otherwise it writes into the
 * temporary folder, which is then pushed to the destination. Each file's outcome can go into an
 * optional report log, which is saved as XML and handed to the OutputReportFile output. Both
 * connections are opened before the copy and closed in the finally block whether or not it
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using System.Data.Common;
using raldelio.system.tasks;
using raldelio.data.objects;
using raldelio.data.@global;
using raldelio.data.repository;
using raldelio.data.information;
using raldelio.data.connections;
using raldelio.system.tracking;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using cor_bizLibStandard_blb.connectionKinds;


namespace garbeRen.tasks
{
    [Serializable()]
    public class Ecm_CopyFile : RuntimeBusinessTask
    {
        [Serializable()]
        public class FileCopyItem
        {
            /// <summary>
            /// One planned copy: the full and bare source names, plus the computed destination path
            /// and name that the copy loop and the report use.
            /// </summary>
            public string SourceFilePath;
            public string SourceFileName;
            public string DestinationFilePath;
            public string DestinationFileName;
        }


        private RepositoryFile mySourceFile { get; set; }
        private RepositoryFile myDestinationFile { get; set; }
        private string myTemporaryFolderPath { get; set; }
        private RepositoryFile myOutputReportFile { get; set; }
        private bool myCanOverwriteExistingFiles { get; set; }
        private int myMaximumFileNumber { get; set; }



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
        public string TemporaryFolderPath
        {
            get
            {
                return myTemporaryFolderPath;
            }
            set
            {
                myTemporaryFolderPath = value;
            }
        }
        public bool CanOverwriteExistingFiles
        {
            get
            {
                return myCanOverwriteExistingFiles;
            }
            set
            {
                myCanOverwriteExistingFiles = value;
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

        public int MaximumFileNumber
        {
            get
            {
                return myMaximumFileNumber;
            }
            set
            {
                myMaximumFileNumber = value;
            }
        }

        /// <summary>
        /// Overwriting is allowed by default, and -1 puts no limit on the number of files.
        /// </summary>
        public Ecm_CopyFile()
        {
            myCanOverwriteExistingFiles = true;
            myMaximumFileNumber = -1;
        }


        protected override void Process(ref TaskLog aTaskLog)
        {
            base.Process(ref aTaskLog);
            // Marks the task pending and waiting before any check, so these values stay set when
            // it returns early with nothing done.
            State = TaskExecutionState.Pending;
            Status = TaskExecutionStatus.Waiting;
            // The report file is optional and is not checked here; without it no report is
            // written.
            if (mySourceFile == null | myDestinationFile == null | myTemporaryFolderPath == null) //Global checks
            {
                aTaskLog.Declare_ExecutionCompletionWithNothingDone();
                return;
            }
            // A trailing backslash is added so the folder path can be joined directly with a file
            // name below.
            myTemporaryFolderPath = myTemporaryFolderPath.EndsWith(@"\") ? myTemporaryFolderPath : myTemporaryFolderPath + @"\";
            RepositoryConnectionManager fromRcm = null;
            RepositoryConnectionManager toRcm = null;
            try
            {
                // Each side gets its own connection manager from its own connection configuration.
                fromRcm = RepositoryConnectionManager.Create(mySourceFile.ConnectionConfiguration);
                toRcm = RepositoryConnectionManager.Create(myDestinationFile.ConnectionConfiguration);
                fromRcm.Open();
                toRcm.Open();
                List<FileCopyItem> copiedFiles = new List<FileCopyItem>();
                int fileIndex = 0;
                foreach (string sourceFilePath in RepositoryConnectionManager.GetFilePaths(mySourceFile))
                {
                    // MaximumFileNumber (-1: no limit) caps the number of files taken.
                    if (myMaximumFileNumber > -1 && fileIndex >= myMaximumFileNumber)
                    {
                        break;
                    }
                    try
                    {
                        // Counted before naming, so the first file has index 1; a file whose
                        // naming fails still uses up its index.
                        fileIndex = fileIndex + 1;
                        string sourceFileName = System.IO.Path.GetFileName(sourceFilePath);
                        string destinationFileName = myDestinationFile.Filter;
                        if (string.IsNullOrEmpty(destinationFileName))
                        { 
                            destinationFileName = sourceFileName; //if Filter is empty, then the original file name is maintained
                        }
                        else
                        {
                            // Each replacement lowercases the whole name, so placeholders match in
                            // any case and the result is all lowercase. Example: filter
                            // "Out_%FileIndex().%FileExtension()" for the second file "Data.CSV"
                            // gives "out_2.csv".
                            destinationFileName = destinationFileName.ToLower().Replace("%filename()", System.IO.Path.GetFileNameWithoutExtension(sourceFileName));
                            destinationFileName = destinationFileName.ToLower().Replace("%fileextension()", System.IO.Path.GetExtension(sourceFileName).Replace(".", ""));
                            destinationFileName = destinationFileName.ToLower().Replace("%fileindex()", fileIndex.ToString());
                            // Local time in year-to-second form, fourteen digits.
                            destinationFileName = destinationFileName.ToLower().Replace("%timestamp()", DateTime.Now.ToString("yyyyMMddHHmmss"));
                        }
                        int duplicationKey = 1;
                        // Names are compared without case against the files already planned. On a
                        // clash the name becomes the source name plus a counter: a second "a.txt"
                        // becomes "a.txt_1", and if that is taken too, "a.txt_2".
                        while (copiedFiles.Where(cf => cf.DestinationFileName.ToLower() == destinationFileName.ToLower()).FirstOrDefault() != null)
                        {
                            destinationFileName = sourceFileName + "_" + duplicationKey++;
                        }
                        copiedFiles.Add(
                                new FileCopyItem()
                                {
                                    SourceFilePath = sourceFilePath,
                                    SourceFileName = sourceFileName,
                                    DestinationFilePath = (((myDestinationFile.ConnectionKindUniqueName.ToLower() == BasicConnectionKind.FileLocal.ToString().ToLower()) | (myDestinationFile.ConnectionKindUniqueName.ToLower() == BasicConnectionKind.FileLocal.ToString().ToLower())) ? myDestinationFile.GetPath() : myTemporaryFolderPath) + destinationFileName,
                                    DestinationFileName = destinationFileName
                                });
                    }
                    catch (Exception ex)
                    {
                        // A failure while planning one file is logged and the loop moves on to the
                        // next file.
                        aTaskLog.AddTaskError(ex.ToString(), TaskResult.TaskResultCriticality.High, "", "The following error occuring while copying the file: " + ex.ToString());
                    }
                }

                TaskLog outputReport = null;
                if (myOutputReportFile != null)
                {
                    // Created only when a report file is set; results are gathered in it and
                    // written when SaveXml is called after the loop.
                    outputReport = new TaskLog(myOutputReportFile.GetPath(), TaskLog.LogMode.Manual);
                }
                foreach (FileCopyItem copiedFile in copiedFiles)
                {
                    // A fresh log per file keeps one file's pull and push results apart from the
                    // others.
                    TaskLog tl = new TaskLog();
                    tl.AddTaskResults(fromRcm.Pull(copiedFile.SourceFilePath, copiedFile.DestinationFilePath, CanOverwriteExistingFiles));
                    if (!tl.HasTaskErrorsOrExceptions() && (myDestinationFile.ConnectionKindUniqueName.ToLower() != BasicConnectionKind.FileLocal.ToString().ToLower()) & (myDestinationFile.ConnectionKindUniqueName.ToLower() != BasicConnectionKind.FileLocal.ToString().ToLower()))
                    {
                        // Runs only after a clean pull to a non-local destination, and pushes the
                        // temporary folder path, not the single file path, to the destination
                        // path.
                        var pushResults = toRcm.Push(myTemporaryFolderPath, myDestinationFile.GetPath(), CanOverwriteExistingFiles);
                        tl.AddTaskResults(pushResults);
                    }
                    if (outputReport != null)
                    {

                        TaskResult taskResult = null;
                        if (tl.HasTaskErrorsOrExceptions())
                        {
                            // Only the first result of a failed pull or push gets the source and
                            // destination prefix in its title and description.
                            taskResult = tl.TaskResults[0];
                            if (taskResult.Title != null)
                            {
                                taskResult.Title.AppendValue("Copying '" + copiedFile.SourceFilePath + "': ");
                            }
                            if (taskResult.Description != null)
                            {
                                taskResult.Description.AppendValue("Copying '" + copiedFile.SourceFilePath + "' to '" + copiedFile.DestinationFilePath + "': ");
                            }
                        }
                        else
                        {
                            // A clean copy is reported with a new message result naming both
                            // paths.
                            taskResult = new TaskResult()
                            {
                                Kind = TaskResult.TaskResultKind.Message,
                                Title = new GlobalObjectAttribute("'" + copiedFile.SourceFileName + "' successfully copied."),
                                Description = new GlobalObjectAttribute("Successful copy: '" + copiedFile.SourceFilePath + "' to '" + copiedFile.DestinationFilePath + "'")
                            };
                        }
                        // Failures and successes carry the same five detail attributes, including
                        // the folder of the destination path.
                        taskResult.Detail = new BasicObjectDetail()
                        {
                            Attributes = new List<BasicObjectAttribute>()
                            {
                                { new BasicObjectAttribute("SourceFileName", copiedFile.SourceFileName) },
                                { new BasicObjectAttribute("SourceFilePath", copiedFile.SourceFilePath) },
                                { new BasicObjectAttribute("DestinationFileName", copiedFile.DestinationFileName) },
                                { new BasicObjectAttribute("DestinationFilePath", copiedFile.DestinationFilePath) },
                                { new BasicObjectAttribute("OutputFolderPath", System.IO.Path.GetDirectoryName(copiedFile.DestinationFilePath)) }
                            }
                        };
                        outputReport.AddTaskResult(taskResult);

                    }
                }
                if (outputReport != null)
                {
                    // The report is written only after every planned file has been tried.
                    outputReport.SaveXml();
                    ObjectAttribute outputReportAttribute = GetOutputWithName("OutputReportFile");
                    if (outputReportAttribute != null && outputReportAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile)
                    {
                        // A new repository file pointing at the report path, with the task log
                        // folder as its relative path, becomes the output value.
                        RepositoryFile outputReportFile = new RepositoryFile();
                        outputReportFile.RelativePath = aTaskLog.LogFolderPath;
                        outputReportFile.Path = myOutputReportFile.GetPath();
                        outputReportAttribute.SetValue(outputReportFile);
                        outputReportAttribute.InformationKindUniqueName = "ECM_Generic$Report_CopyFile";
                    }
                }
                // Pull and push failures are kept in the per-file logs and the report, not in
                // aTaskLog, so completion is declared even when some copies failed.
                aTaskLog.Declare_ExecutionCompletion();
            }
            catch (Exception ex)
            {
                aTaskLog.AddTaskException(ex, TaskResult.TaskResultCriticality.High, "");
                // Only an outer failure, such as opening a connection, sets the error status.
                Status = TaskExecutionStatus.Stopped_Error;
                aTaskLog.Declare_ExecutionStopByException();
            }
            finally
            {
                // The null checks cover a failure while creating either manager, when one or both
                // are still unset.
                if (fromRcm != null)
                {
                    fromRcm.Close();
                }
                if (toRcm != null)
                {
                    toRcm.Close();
                }
            }
        }
    }
}
