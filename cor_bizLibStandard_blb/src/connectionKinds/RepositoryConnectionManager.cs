using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using raldelio.data.connections;
using raldelio.data.information;
using raldelio.data.repository;
using raldelio.data.settings;
using raldelio.system.tracking;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using cor_bizLibStandard_blb.connectionKinds.ftp;

namespace cor_bizLibStandard_blb.connectionKinds {
    /// <summary>
    /// Base manager and factory of the repository connection kinds. Pull brings a file of the
    /// repository to a local path, Push sends a local file (or every file of a local folder) to the
    /// repository. Failures of Open, Close, Pull and Push are reported through the returned task log.
    /// </summary>
    public abstract class RepositoryConnectionManager {

        protected ConnectionSettings mySettings;

        public ConnectionConfiguration Configuration {
            get {
                return mySettings?.Configuration;
            }
        }

        /// <summary>
        /// Creates the manager of the configuration's connection kind. The kind name is matched
        /// case-insensitively; no configuration, an empty name or "FileLocal" gives the local file
        /// system, "Ftp" an FTP server; any other kind gives null.
        /// </summary>
        public static RepositoryConnectionManager Create(ConnectionConfiguration aConfiguration) {
            switch(aConfiguration?.ConnectionKindUniqueName?.ToLower() ?? "") {
                case "":
                case "filelocal":
                    return new RepositoryConnectionManager_FileLocal(new ConnectionSettings(aConfiguration));
                case "ftp":
                    return new RepositoryConnectionManager_Ftp(new ConnectionSettings_Ftp(aConfiguration));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The paths of the files that a repository file names: its first path when it is a single
        /// file, all its paths when it holds several, and the files of its folder that match its
        /// filter when it is a container (listed through the manager of its connection kind).
        /// </summary>
        public static List<string> GetFilePaths(RepositoryFile aRepositoryFile) {
            List<string> lFilePaths = new List<string>();
            switch(aRepositoryFile.ObjectKind) {
                case InformationCarrier.InformationCarrierObjectKind.Multiple:
                    lFilePaths.AddRange(RepositoryFile.GetAbsolutePath(aRepositoryFile.Paths, aRepositoryFile.RelativePath));
                    break;
                case InformationCarrier.InformationCarrierObjectKind.MultipleInContainer:
                    RepositoryConnectionManager lManager = Create(aRepositoryFile.ConnectionConfiguration);
                    lManager.Open();
                    try {
                        foreach(RepositoryElement lRepositoryElement in lManager.GetRepositoryElements(aRepositoryFile.GetPath(), aRepositoryFile.Filter, false, RepositoryElement.RepositoryElementKind.File)) {
                            lFilePaths.Add(lRepositoryElement.FullName);
                        }
                    } finally {
                        lManager.Close();
                    }
                    break;
                default:
                    lFilePaths.Add(aRepositoryFile.GetPath());
                    break;
            }
            return lFilePaths;
        }

        public abstract TaskLog Open();

        public abstract TaskLog Close();

        /// <summary>
        /// The elements of a folder whose names match the filter ("*" and "?" wildcards, any case;
        /// an empty filter or "*.*" matches every name), of the given kind, with those of its
        /// subfolders when recursive. The full names are the folder path followed by the names.
        /// </summary>
        public abstract List<RepositoryElement> GetRepositoryElements(string aPath, string aFilter, bool aIsRecursive, RepositoryElement.RepositoryElementKind aKind = RepositoryElement.RepositoryElementKind.Any);

        /// <summary>Copies a file of the repository to a local path.</summary>
        public abstract TaskLog Pull(string aSourcePath, string aDestinationPath, bool aCanOverwrite);

        /// <summary>Copies a local file, or every file of a local folder, to a path of the repository.</summary>
        public abstract TaskLog Push(string aSourcePath, string aDestinationPath, bool aCanOverwrite);

        /// <summary>Whether a name matches a filter, as described at GetRepositoryElements.</summary>
        protected static bool IsMatching(string aName, string aFilter) {
            if(string.IsNullOrEmpty(aFilter) || aFilter == "*.*") {
                return true;
            }
            return Regex.IsMatch(aName, "^" + Regex.Escape(aFilter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        /// <summary>Whether an element of the given kind is asked for.</summary>
        protected static bool IsKindMatching(RepositoryElement.RepositoryElementKind aElementKind, RepositoryElement.RepositoryElementKind aKind) {
            return aKind == RepositoryElement.RepositoryElementKind.Any || aKind == aElementKind;
        }
    }
}
