/*
 * Treats folders and files on the local disk as a repository. Open and Close do nothing.
 * GetRepositoryElements walks a folder in name order, optionally with its subfolders. Push on a
 * folder lists the folder's files through GetRepositoryElements and copies each one through the
 * shared CopyFile, which creates the destination folder and turns a copy failure into a task log
 * entry. WaitForFile, DeleteFile and DeleteFolder are static helpers that need no instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using raldelio.data.repository;
using raldelio.data.settings;
using raldelio.system.tracking;

namespace cor_bizLibStandard_blb.connectionKinds.fileLocal {
    /// <summary>
    /// The local file system as a repository: Pull and Push both copy files, creating the
    /// destination folder. Paths are used as the callers join them (with backslashes).
    /// </summary>
    public class RepositoryConnectionManager_FileLocal : RepositoryConnectionManager {

        /// <summary>
        /// The settings may be null, the parameter's default; Configuration then returns null.
        /// </summary>
        public RepositoryConnectionManager_FileLocal(ConnectionSettings aConnectionSettings = null) {
            mySettings = aConnectionSettings;
        }

        /// <summary>
        /// The local disk needs no connection, so Open and Close return empty task logs.
        /// </summary>
        public override TaskLog Open() {
            return new TaskLog();
        }

        public override TaskLog Close() {
            return new TaskLog();
        }

        /// <summary>
        /// A folder that does not exist holds no elements. Elements are listed in name order,
        /// each folder's own elements before those of its subfolders.
        /// </summary>
        public override List<RepositoryElement> GetRepositoryElements(string aPath, string aFilter, bool aIsRecursive, RepositoryElement.RepositoryElementKind aKind = RepositoryElement.RepositoryElementKind.Any) {
            List<RepositoryElement> lRepositoryElements = new List<RepositoryElement>();
            // A missing folder gives an empty list rather than an error; this also covers a
            // subfolder removed before the recursion reaches it.
            if(!Directory.Exists(aPath)) {
                return lRepositoryElements;
            }
            // The separator is added once so FullName and ParentPath are plain concatenations:
            // "C:\in" gives "C:\in\", and a file a.csv gets "C:\in\a.csv". DirectoryName keeps
            // aPath as passed.
            string lFolderPath = (aPath.EndsWith("\\") || aPath.EndsWith("/")) ? aPath : aPath + "\\";
            List<string> lSubFolderPaths = new List<string>();
            List<FileSystemInfo> lEntries = new List<FileSystemInfo>(new DirectoryInfo(aPath).GetFileSystemInfos());
            // Sorting ignores case, so "b.txt" follows "A.txt" whatever order the file system
            // returns.
            lEntries.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase));
            foreach(FileSystemInfo lEntry in lEntries) {
                RepositoryElement.RepositoryElementKind lKind = lEntry is DirectoryInfo ? RepositoryElement.RepositoryElementKind.Folder : RepositoryElement.RepositoryElementKind.File;
                // Subfolders are collected before the kind and filter tests, so a recursive search
                // still descends into folders whose names do not match, or when only files are
                // asked for.
                if(lKind == RepositoryElement.RepositoryElementKind.Folder) {
                    lSubFolderPaths.Add(lFolderPath + lEntry.Name);
                }
                if(IsKindMatching(lKind, aKind) && IsMatching(lEntry.Name, aFilter)) {
                    lRepositoryElements.Add(new RepositoryElement() {
                        Name = lEntry.Name,
                        FullName = lFolderPath + lEntry.Name,
                        ParentPath = lFolderPath,
                        DirectoryName = aPath,
                        Kind = lKind,
                        Exist = true,
                        Extension = lEntry.Extension,
                        Length = lEntry is FileInfo ? (ulong)((FileInfo)lEntry).Length : 0,
                        IsReadonly = (lEntry.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly,
                        CreationTime = lEntry.CreationTime,
                        LastAccessTime = lEntry.LastAccessTime,
                        LastWriteTime = lEntry.LastWriteTime
                    });
                }
            }
            // Recursion runs after the loop, which puts each folder's own matches ahead of those
            // of its subfolders.
            if(aIsRecursive) {
                foreach(string lSubFolderPath in lSubFolderPaths) {
                    lRepositoryElements.AddRange(GetRepositoryElements(lSubFolderPath, aFilter, true, aKind));
                }
            }
            return lRepositoryElements;
        }

        public override TaskLog Pull(string aSourcePath, string aDestinationPath, bool aCanOverwrite) {
            return CopyFile(aSourcePath, aDestinationPath, aCanOverwrite);
        }

        /// <summary>A folder's files (not its subfolders) go into the destination folder under their names.</summary>
        public override TaskLog Push(string aSourcePath, string aDestinationPath, bool aCanOverwrite) {
            // Anything that is not an existing folder, a missing path included, goes to CopyFile,
            // which logs the failure.
            if(!Directory.Exists(aSourcePath)) {
                return CopyFile(aSourcePath, aDestinationPath, aCanOverwrite);
            }
            TaskLog lTaskLog = new TaskLog();
            string lDestinationFolderPath = (aDestinationPath.EndsWith("\\") || aDestinationPath.EndsWith("/")) ? aDestinationPath : aDestinationPath + "\\";
            // IsMatching turns the "*" filter into the pattern ^.*$, so every file is taken; the
            // File kind and the non-recursive listing leave subfolders out.
            foreach(RepositoryElement lRepositoryElement in GetRepositoryElements(aSourcePath, "*", false, RepositoryElement.RepositoryElementKind.File)) {
                // Each copy has its own log, merged here, so one failed file does not stop the
                // others.
                lTaskLog.AddTaskResults(CopyFile(lRepositoryElement.FullName, lDestinationFolderPath + lRepositoryElement.Name, aCanOverwrite));
            }
            return lTaskLog;
        }

        private static TaskLog CopyFile(string aSourcePath, string aDestinationPath, bool aCanOverwrite) {
            TaskLog lTaskLog = new TaskLog();
            try {
                // GetDirectoryName gives null or empty for a bare file name, and then no folder is
                // created.
                string lDestinationFolderPath = Path.GetDirectoryName(aDestinationPath);
                if(!string.IsNullOrEmpty(lDestinationFolderPath) && !Directory.Exists(lDestinationFolderPath)) {
                    Directory.CreateDirectory(lDestinationFolderPath);
                }
                // Without aCanOverwrite, an existing destination makes File.Copy throw, which
                // becomes the logged error below.
                File.Copy(aSourcePath, aDestinationPath, aCanOverwrite);
            } catch(Exception e) {
                lTaskLog.AddTaskError("File copy failed", TaskResult.TaskResultCriticality.High, "", "Could not copy '" + aSourcePath + "' to '" + aDestinationPath + "': " + e.Message);
            }
            return lTaskLog;
        }

        /// <summary>
        /// Waits up to the given number of seconds for a file to be free. Returns true when the file
        /// is still in use after that time, false when it is free or does not exist.
        /// </summary>
        public static bool WaitForFile(string aFilePath, int aSeconds) {
            // The deadline is fixed once; with aSeconds 0 the file is tried once, and true comes
            // back if it is locked.
            DateTime lEndTime = DateTime.Now.AddSeconds(aSeconds);
            while(true) {
                // Checked on every pass, so a file deleted while waiting also ends the wait with
                // false.
                if(!File.Exists(aFilePath)) {
                    return false;
                }
                try {
                    // Opening with FileShare.None succeeds only when no other handle shares the
                    // file; the stream is closed at once.
                    using(new FileStream(aFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
                    }
                    return false;
                } catch(IOException) {
                    if(DateTime.Now >= lEndTime) {
                        return true;
                    }
                    // Retries every 100 ms until the deadline; exceptions other than IOException
                    // leave the method.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Deletes a file (read-only too); a file that does not exist is no error.</summary>
        public static TaskLog DeleteFile(string aFilePath) {
            TaskLog lTaskLog = new TaskLog();
            try {
                if(File.Exists(aFilePath)) {
                    // Clearing the attributes removes ReadOnly, which would otherwise make
                    // File.Delete fail.
                    File.SetAttributes(aFilePath, FileAttributes.Normal);
                    File.Delete(aFilePath);
                }
            } catch(Exception e) {
                lTaskLog.AddTaskError("File deletion failed", TaskResult.TaskResultCriticality.High, "", "Could not delete '" + aFilePath + "': " + e.Message);
            }
            return lTaskLog;
        }

        /// <summary>Deletes a folder with all it holds; a folder that does not exist is no error.</summary>
        public static TaskLog DeleteFolder(string aFolderPath) {
            TaskLog lTaskLog = new TaskLog();
            try {
                if(Directory.Exists(aFolderPath)) {
                    // The true argument deletes the folder's files and subfolders too; without it
                    // a non-empty folder would throw.
                    Directory.Delete(aFolderPath, true);
                }
            } catch(Exception e) {
                lTaskLog.AddTaskError("Folder deletion failed", TaskResult.TaskResultCriticality.High, "", "Could not delete '" + aFolderPath + "': " + e.Message);
            }
            return lTaskLog;
        }
    }
}
