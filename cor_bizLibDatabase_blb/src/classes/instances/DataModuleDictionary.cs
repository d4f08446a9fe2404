using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using raldelio.data.connections;
using raldelio.data.database;
using raldelio.system.tracking;

namespace cor_bizLibDatabase_blb.classes.instances
{
    /// <summary>
    /// The data modules (instances) of an application, read from its data settings file: a
    /// repository instance has a path, a database instance a connection. Keys are compared
    /// without regard to case.
    /// </summary>
    [Serializable]
    [XmlRoot("dataModuleDictionary")]
    public class DataModuleDictionary
    {
        [Serializable]
        public class DataModule
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlAttribute("path")]
            public string Path { get; set; }

            [XmlAttribute("databaseName")]
            public string DatabaseName { get; set; }

            [XmlAttribute("connectionKind")]
            public BasicConnectionKind ConnectionKind { get; set; }

            [XmlAttribute("databaseKind")]
            public DatabaseKind DatabaseKind { get; set; }

            [XmlAttribute("serverName")]
            public string ServerName { get; set; }

            [XmlAttribute("connectionString")]
            public string ConnectionString { get; set; }
        }

        private List<DataModule> myDataModules = new List<DataModule>();

        [XmlElement("dataModule")]
        public List<DataModule> DataModules
        {
            get { return myDataModules; }
        }

        /// <summary>
        /// Loads the dictionary from its XML file; null (and an entry in the log) when it can't be read.
        /// </summary>
        public static DataModuleDictionary Load(string aFilePath, TaskLog aLoadTaskLog)
        {
            try
            {
                using (StreamReader lReader = new StreamReader(aFilePath))
                {
                    return (DataModuleDictionary)new XmlSerializer(typeof(DataModuleDictionary)).Deserialize(lReader);
                }
            }
            catch (Exception e)
            {
                aLoadTaskLog?.AddTaskException(e, TaskResult.TaskResultCriticality.High, "", "Loading the data modules from '" + aFilePath + "'.");
                return null;
            }
        }

        /// <summary>
        /// The path given for an instance that has none.
        /// </summary>
        public static string GetNoneInstancePath()
        {
            return "";
        }

        public DataModule GetDataModule(string aName)
        {
            return myDataModules.Find(x => aName != null && String.Equals(x.Name, aName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The instance's folder, ending with a backslash so callers append names directly.
        /// </summary>
        public string GetInstancePath(string aName)
        {
            string lPath = GetDataModule(aName)?.Path;
            if (String.IsNullOrEmpty(lPath))
                return GetNoneInstancePath();
            return lPath.EndsWith("\\") || lPath.EndsWith("/") ? lPath : lPath + "\\";
        }

        /// <summary>
        /// The connection of the given kind configured for the data module (Any takes the module's own); null when none.
        /// </summary>
        public ConnectionConfiguration GetInstanceConnection(string aName, BasicConnectionKind aConnectionKind)
        {
            DataModule lDataModule = GetDataModule(aName);
            if (lDataModule == null || lDataModule.ConnectionKind == BasicConnectionKind.None || (aConnectionKind != BasicConnectionKind.Any && aConnectionKind != lDataModule.ConnectionKind))
                return null;

            ConnectionConfiguration lConfiguration = new ConnectionConfiguration(lDataModule.ConnectionKind == BasicConnectionKind.SqlClientEntity ? "database$sqlclient_entity" : "database$" + lDataModule.ConnectionKind.ToString().ToLower());
            lConfiguration.OptionDetail.AddAttribute("ServerName", lDataModule.ServerName);
            lConfiguration.OptionDetail.AddAttribute("DatabaseKind", lDataModule.DatabaseKind.ToString());
            lConfiguration.OptionDetail.AddAttribute("ConnectionString", lDataModule.ConnectionString);
            return lConfiguration;
        }

        /// <summary>
        /// The database name of the data module; the module name itself when none is set.
        /// </summary>
        public string GetDatabaseName(string aName)
        {
            string lDatabaseName = GetDataModule(aName)?.DatabaseName;
            return String.IsNullOrEmpty(lDatabaseName) ? aName : lDatabaseName;
        }

        public DatabaseKind GetDatabaseKind(string aName)
        {
            DataModule lDataModule = GetDataModule(aName);
            return lDataModule == null ? DatabaseKind.None : lDataModule.DatabaseKind;
        }

        /// <summary>
        /// Upper-cased data module names to their database names, as the SQL database word reads them.
        /// </summary>
        public Hashtable GetDatabaseNamesInHashTable()
        {
            Hashtable lDatabaseNames = new Hashtable();
            foreach (DataModule lDataModule in myDataModules)
            {
                if (!String.IsNullOrEmpty(lDataModule.Name) && !String.IsNullOrEmpty(lDataModule.DatabaseName))
                    lDatabaseNames[lDataModule.Name.ToUpper()] = lDataModule.DatabaseName;
            }
            return lDatabaseNames;
        }
    }
}
