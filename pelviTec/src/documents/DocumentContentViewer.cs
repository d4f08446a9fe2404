/*
 * Opens a document's content outside the program and reports the outcome as a TaskLog. Only
 * documents carried by a repository file are handled. The file is fetched from the document,
 * checked for existence, and its path is handed to Process.Start. Any other carrier kind, or a
 * file that is missing, adds a very-high-criticality error to the log instead.
 */
using System;
using raldelio.system.tracking;
using raldelio.data.information;
using pbl_bizLibEcm_blb.classes.documents;
using raldelio.data.repository;

namespace pelviTec.controls.documents
{
    public static class DocumentContentViewer
    {
        /// <summary>
        /// A null aDocument yields a log with no entries, the same as a successful open.
        /// </summary>
        public static TaskLog OpenDocument(Document aDocument)
        {
            TaskLog _TaskLog = new TaskLog();

            if (aDocument != null)
            {
                // The name is lower-cased so the case labels below match whatever casing the
                // configuration uses. It stays empty when the configuration or its name is null,
                // which falls through to the default branch.
                string _InformationFormatUniqueName = "";
                if (aDocument.Configuration != null && aDocument.Configuration.InformationFormatUniqueName != null)
                    _InformationFormatUniqueName = aDocument.Configuration.InformationFormatUniqueName.ToLower();

                if (aDocument.InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile)
                {
                    // If GetValue returns something that is not a RepositoryFile, or returns null,
                    // the as-cast gives null and an error is recorded.
                    RepositoryFile _RepositoryFile = aDocument.GetValue() as RepositoryFile;
                    if (_RepositoryFile == null)
                        _TaskLog.AddTaskError("Could not retrieve repository file information.", TaskResult.TaskResultCriticality.VeryHigh, "");
                    else
                    {
                        // Every branch takes the same steps: confirm the file exists, then start
                        // it by path. The break inside each if skips the start and leaves the
                        // switch.
                        switch (_InformationFormatUniqueName)
                        {
                            case "texttable$file_plaintextdelimited":
                            case "documentschema$eml":
                            case "email$file_excel":
                                if (!_RepositoryFile.IsExisting())
                                {
                                    _TaskLog.AddTaskError("File not found.", TaskResult.TaskResultCriticality.VeryHigh, "");
                                    break;
                                }

                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_RepositoryFile.Path));
                                break;
                            default:
                                if (!_RepositoryFile.IsExisting())
                                {
                                    _TaskLog.AddTaskError("File not found.", TaskResult.TaskResultCriticality.VeryHigh, "");
                                    break;
                                }

                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_RepositoryFile.Path));
                                break;
                        }
                    }
                }
                else
                    _TaskLog.AddTaskError("Could not find relevant opener for this document.", TaskResult.TaskResultCriticality.VeryHigh, "");
            }

            return _TaskLog;
        }
    }
}
