/*
 * Reads and writes files on an FTP server. Every operation goes through CreateRequest, which
 * builds the ftp URI from the settings' server and port and the given path; each call therefore
 * opens and closes its own connection, and Open only checks that a login works. Two patterns parse
 * the listing lines into repository elements. Push creates the server folders of the destination
 * path one at a time before uploading, and IsExisting guards against overwriting. Pull and Push
 * report failures in their task logs, while listing throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using raldelio.data.repository;
using raldelio.system.tracking;

namespace cor_bizLibStandard_blb.connectionKinds.ftp {
    /// <summary>
    /// An FTP server as a repository, through the framework's FtpWebRequest (passive, binary, one
    /// control connection per request). Repository paths are paths on the server ("/in/a.csv";
    /// backslashes count as slashes). Listing failures throw an FtpConnectionException.
    /// </summary>
    public class RepositoryConnectionManager_Ftp : RepositoryConnectionManager {

        /// <summary>"drwxr-xr-x 2 owner group 4096 Jan 31 12:00 name" (a link's name is "name -> target").</summary>
        private static readonly Regex myUnixListingRegex = new Regex(@"^(?<flag>[-dlbcps][-rwxsStT]{9})\S*\s+\d+\s+\S+\s+\S+\s+(?<length>\d+)\s+(?<date>\w{3}\s+\d{1,2}\s+(\d{1,2}:\d{2}|\d{4}))\s(?<name>.+)$");
        /// <summary>"01-31-24  12:00PM  &lt;DIR&gt;  name" or "01-31-24  12:00PM  1024 name".</summary>
        private static readonly Regex myWindowsListingRegex = new Regex(@"^(?<date>\d{2}-\d{2}-\d{2,4}\s+\d{1,2}:\d{2}(AM|PM)?)\s+(<DIR>|(?<length>\d+))\s+(?<name>.+)$");

        /// <summary>
        /// The typed view of the settings that GetUri and CreateRequest read for the server, port
        /// and credentials.
        /// </summary>
        public ConnectionSettings_Ftp Settings {
            get {
                return mySettings as ConnectionSettings_Ftp;
            }
        }

        public RepositoryConnectionManager_Ftp(ConnectionSettings_Ftp aConnectionSettings) {
            mySettings = aConnectionSettings;
        }

        /// <summary>Logs in once to check the server and the credentials.</summary>
        public override TaskLog Open() {
            TaskLog lTaskLog = new TaskLog();
            try {
                // PrintWorkingDirectory on the root transfers no file but still needs a login, so
                // success confirms the server, port and credentials.
                using(GetResponse("/", WebRequestMethods.Ftp.PrintWorkingDirectory)) {
                }
            } catch(Exception e) {
                // The failure is logged rather than thrown, so callers must check the returned
                // log.
                lTaskLog.AddTaskError("FTP connection failed", TaskResult.TaskResultCriticality.High, "", "Could not log in to '" + GetUri("/") + "': " + e.Message);
            }
            return lTaskLog;
        }

        /// <summary>Each request closes its own connection, so nothing stays open.</summary>
        public override TaskLog Close() {
            return new TaskLog();
        }

        public override List<RepositoryElement> GetRepositoryElements(string aPath, string aFilter, bool aIsRecursive, RepositoryElement.RepositoryElementKind aKind = RepositoryElement.RepositoryElementKind.Any) {
            List<RepositoryElement> lRepositoryElements = new List<RepositoryElement>();
            // GetFolderPath makes the path absolute with a trailing slash, so names can be
            // appended directly; for example "in\sub" becomes "/in/sub/".
            string lFolderPath = GetFolderPath(aPath);
            List<string> lLines = new List<string>();
            try {
                // All lines are read and the response is closed before parsing and recursing, so
                // only one connection is open at a time.
                using(FtpWebResponse lResponse = GetResponse(lFolderPath, WebRequestMethods.Ftp.ListDirectoryDetails))
                using(StreamReader lReader = new StreamReader(lResponse.GetResponseStream())) {
                    for(string lLine = lReader.ReadLine(); lLine != null; lLine = lReader.ReadLine()) {
                        lLines.Add(lLine);
                    }
                }
            } catch(WebException e) {
                // Only a WebException is wrapped; the message names the folder and the server's
                // root URI.
                throw new FtpConnectionException("Could not list '" + lFolderPath + "' on '" + GetUri("/") + "': " + e.Message, e);
            }
            List<string> lSubFolderPaths = new List<string>();
            foreach(string lLine in lLines) {
                RepositoryElement lRepositoryElement = ParseListingLine(lLine);
                // Lines that neither pattern recognises, such as a "total" header, are skipped.
                // The . and .. entries are skipped too, because they would make the recursion
                // revisit the same folder or its parent.
                if(lRepositoryElement == null || lRepositoryElement.Name == "." || lRepositoryElement.Name == "..") {
                    continue;
                }
                // The parser only knows the name, so the paths are set here; for example "/in/"
                // and "a.csv" give "/in/a.csv".
                lRepositoryElement.FullName = lFolderPath + lRepositoryElement.Name;
                lRepositoryElement.ParentPath = lFolderPath;
                lRepositoryElement.DirectoryName = lFolderPath;
                // Subfolders are noted before filtering, so recursion reaches folders whose names
                // fail the filter. Symbolic links parse as files and are not followed.
                if(lRepositoryElement.Kind == RepositoryElement.RepositoryElementKind.Folder) {
                    lSubFolderPaths.Add(lRepositoryElement.FullName);
                }
                if(IsKindMatching(lRepositoryElement.Kind, aKind) && IsMatching(lRepositoryElement.Name, aFilter)) {
                    lRepositoryElements.Add(lRepositoryElement);
                }
            }
            if(aIsRecursive) {
                foreach(string lSubFolderPath in lSubFolderPaths) {
                    lRepositoryElements.AddRange(GetRepositoryElements(lSubFolderPath, aFilter, true, aKind));
                }
            }
            return lRepositoryElements;
        }

        /// <summary>Downloads a file of the server to a local path, creating the local folder.</summary>
        public override TaskLog Pull(string aSourcePath, string aDestinationPath, bool aCanOverwrite) {
            TaskLog lTaskLog = new TaskLog();
            try {
                // The overwrite check comes before any network request, so an existing local file
                // is refused without contacting the server.
                if(!aCanOverwrite && File.Exists(aDestinationPath)) {
                    lTaskLog.AddTaskError("File exists", TaskResult.TaskResultCriticality.High, "", "'" + aDestinationPath + "' already exists.");
                    return lTaskLog;
                }
                string lDestinationFolderPath = Path.GetDirectoryName(aDestinationPath);
                if(!string.IsNullOrEmpty(lDestinationFolderPath) && !Directory.Exists(lDestinationFolderPath)) {
                    Directory.CreateDirectory(lDestinationFolderPath);
                }
                // FileMode.Create replaces an existing local file; that point is reached only when
                // overwriting is allowed or no file exists.
                using(FtpWebResponse lResponse = GetResponse(aSourcePath, WebRequestMethods.Ftp.DownloadFile))
                using(Stream lResponseStream = lResponse.GetResponseStream())
                using(FileStream lFileStream = new FileStream(aDestinationPath, FileMode.Create, FileAccess.Write)) {
                    lResponseStream.CopyTo(lFileStream);
                }
            } catch(Exception e) {
                lTaskLog.AddTaskError("FTP download failed", TaskResult.TaskResultCriticality.High, "", "Could not download '" + aSourcePath + "' to '" + aDestinationPath + "': " + e.Message);
            }
            return lTaskLog;
        }

        /// <summary>
        /// Uploads a local file to a path of the server, creating its missing folders; a local folder's files (not its
        /// subfolders) go into the server folder under their names.
        /// </summary>
        public override TaskLog Push(string aSourcePath, string aDestinationPath, bool aCanOverwrite) {
            TaskLog lTaskLog = new TaskLog();
            // Each file of a local folder goes through this method again, into GetFolderPath of
            // the destination. For example, a.csv in "C:\out" pushed to "/in" goes to "/in/a.csv".
            // Subfolders are skipped.
            if(Directory.Exists(aSourcePath)) {
                foreach(string lFilePath in Directory.GetFiles(aSourcePath)) {
                    lTaskLog.AddTaskResults(Push(lFilePath, GetFolderPath(aDestinationPath) + Path.GetFileName(lFilePath), aCanOverwrite));
                }
                return lTaskLog;
            }
            try {
                // IsExisting treats a 550 answer as absent and rethrows other errors, which the
                // catch below logs as an upload failure.
                if(!aCanOverwrite && IsExisting(aDestinationPath)) {
                    lTaskLog.AddTaskError("File exists", TaskResult.TaskResultCriticality.High, "", "'" + aDestinationPath + "' already exists on the server.");
                    return lTaskLog;
                }
                // Creates the missing folders of the path; a folder that exists answers 550.
                string lFolderPath = "";
                // Backslashes count as slashes. For "/in/sub/a.csv" the names are in, sub and
                // a.csv, and the loop creates "/in" and then "/in/sub", never the file's own name.
                string[] lNames = aDestinationPath.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                for(int i = 0; i < lNames.Length - 1; i++) {
                    lFolderPath += "/" + lNames[i];
                    try {
                        using(GetResponse(lFolderPath, WebRequestMethods.Ftp.MakeDirectory)) {
                        }
                    } catch(WebException e) {
                        // Any other status, or a failure without an FTP response, is rethrown and
                        // ends the upload.
                        if(!(e.Response is FtpWebResponse) || ((FtpWebResponse)e.Response).StatusCode != FtpStatusCode.ActionNotTakenFileUnavailable) {
                            throw;
                        }
                    }
                }
                FtpWebRequest lRequest = CreateRequest(aDestinationPath, WebRequestMethods.Ftp.UploadFile);
                using(FileStream lFileStream = new FileStream(aSourcePath, FileMode.Open, FileAccess.Read)) {
                    // ContentLength is set from the local file's size before the request stream is
                    // opened.
                    lRequest.ContentLength = lFileStream.Length;
                    using(Stream lRequestStream = lRequest.GetRequestStream()) {
                        lFileStream.CopyTo(lRequestStream);
                    }
                }
                // GetResponse after the stream is closed finishes the transfer and raises the
                // server's refusal, if any, as an exception.
                using(lRequest.GetResponse()) {
                }
            } catch(Exception e) {
                lTaskLog.AddTaskError("FTP upload failed", TaskResult.TaskResultCriticality.High, "", "Could not upload '" + aSourcePath + "' to '" + aDestinationPath + "': " + e.Message);
            }
            return lTaskLog;
        }

        /// <summary>Whether the server holds a file at this path (it answers its size).</summary>
        private bool IsExisting(string aPath) {
            try {
                // An answer to the size request means a file is there; the response is disposed at
                // once.
                using(GetResponse(aPath, WebRequestMethods.Ftp.GetFileSize)) {
                }
                return true;
            } catch(WebException e) {
                // 550 means no such file; any other error goes on to the caller.
                if(e.Response is FtpWebResponse && ((FtpWebResponse)e.Response).StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable) {
                    return false;
                }
                throw;
            }
        }

        /// <summary>A server path with slashes, starting and ending with one.</summary>
        private static string GetFolderPath(string aPath) {
            // Null and "" both become "/", and "/in" becomes "/in/".
            string lPath = (aPath ?? "").Replace('\\', '/');
            lPath = lPath.StartsWith("/") ? lPath : "/" + lPath;
            return lPath.EndsWith("/") ? lPath : lPath + "/";
        }

        private Uri GetUri(string aPath) {
            // The leading slash is dropped before UriBuilder joins the path. For example,
            // "/in/a.csv" on server host with an empty Port gives an ftp URI on host, port 21,
            // with the path in/a.csv.
            string lPath = (aPath ?? "").Replace('\\', '/').TrimStart('/');
            return new UriBuilder(Uri.UriSchemeFtp, Settings.ServerName, Settings.Port, lPath).Uri;
        }

        private FtpWebRequest CreateRequest(string aPath, string aMethod) {
            FtpWebRequest lRequest = (FtpWebRequest)WebRequest.Create(GetUri(aPath));
            lRequest.Method = aMethod;
            lRequest.UseBinary = true;
            lRequest.UsePassive = true;
            // With KeepAlive off, the control connection closes after each request, which is why
            // Close has nothing to do. A null Proxy sends requests straight to the server.
            lRequest.KeepAlive = false;
            lRequest.Proxy = null;
            // Without a user name no credentials are set, and FtpWebRequest logs in anonymously.
            if(!string.IsNullOrEmpty(Settings.UserName)) {
                lRequest.Credentials = new NetworkCredential(Settings.UserName, Settings.Password);
            }
            return lRequest;
        }

        private FtpWebResponse GetResponse(string aPath, string aMethod) {
            return (FtpWebResponse)CreateRequest(aPath, aMethod).GetResponse();
        }

        /// <summary>An element from a line of a Unix or Windows style listing; null for other lines.</summary>
        private static RepositoryElement ParseListingLine(string aLine) {
            Match lMatch = myUnixListingRegex.Match(aLine);
            if(lMatch.Success) {
                // For "drwxr-xr-x 2 owner group 4096 Jan 31 12:00 name" the flag is drwxr-xr-x.
                // The element is a folder (first character d) of length 4096, and it is writable
                // because the third character, the owner's write bit, is w.
                string lFlag = lMatch.Groups["flag"].Value;
                string lName = lMatch.Groups["name"].Value;
                RepositoryElement lRepositoryElement = new RepositoryElement() {
                    Flag = lFlag,
                    Kind = lFlag[0] == 'd' ? RepositoryElement.RepositoryElementKind.Folder : RepositoryElement.RepositoryElementKind.File,
                    Length = ulong.Parse(lMatch.Groups["length"].Value),
                    IsReadonly = lFlag[2] != 'w',
                    Exist = true
                };
                // A link line ending in "docs -> /srv/docs" is split at " -> " into the name docs
                // and the link path /srv/docs.
                if(lFlag[0] == 'l' && lName.Contains(" -> ")) {
                    lRepositoryElement.IsSymbolicLink = true;
                    lRepositoryElement.SymbolicLinkPath = lName.Substring(lName.IndexOf(" -> ") + 4);
                    lName = lName.Substring(0, lName.IndexOf(" -> "));
                }
                lRepositoryElement.Name = lName;
                DateTime lDate;
                // Runs of spaces are collapsed, so "Jan  5  2023" becomes "Jan 5 2023" and matches
                // "MMM d yyyy". A date that fits no format leaves LastWriteTime unset.
                string lDateText = Regex.Replace(lMatch.Groups["date"].Value, @"\s+", " ");
                if(DateTime.TryParseExact(lDateText, new string[] { "MMM d HH:mm", "MMM d H:mm", "MMM d yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out lDate)) {
                    lRepositoryElement.LastWriteTime = lDate;
                }
                // Folders get an empty extension; a file takes its extension from its name, for
                // example ".csv".
                lRepositoryElement.Extension = lRepositoryElement.Kind == RepositoryElement.RepositoryElementKind.File ? Path.GetExtension(lName) : "";
                return lRepositoryElement;
            }
            lMatch = myWindowsListingRegex.Match(aLine);
            if(lMatch.Success) {
                string lName = lMatch.Groups["name"].Value;
                RepositoryElement lRepositoryElement = new RepositoryElement() {
                    Name = lName,
                    Kind = lMatch.Groups["length"].Success ? RepositoryElement.RepositoryElementKind.File : RepositoryElement.RepositoryElementKind.Folder,
                    Length = lMatch.Groups["length"].Success ? ulong.Parse(lMatch.Groups["length"].Value) : 0,
                    Exist = true
                };
                DateTime lDate;
                string lDateText = Regex.Replace(lMatch.Groups["date"].Value, @"\s+", " ");
                // 12-hour times with AM or PM and 24-hour times are tried, each with two- and
                // four-digit years; "01-31-24 12:00PM" fits "MM-dd-yy hh:mmtt".
                if(DateTime.TryParseExact(lDateText, new string[] { "MM-dd-yy hh:mmtt", "MM-dd-yyyy hh:mmtt", "MM-dd-yy HH:mm", "MM-dd-yyyy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out lDate)) {
                    lRepositoryElement.LastWriteTime = lDate;
                }
                lRepositoryElement.Extension = lRepositoryElement.Kind == RepositoryElement.RepositoryElementKind.File ? Path.GetExtension(lName) : "";
                return lRepositoryElement;
            }
            // Neither pattern matched; GetRepositoryElements skips the line.
            return null;
        }
    }
}
