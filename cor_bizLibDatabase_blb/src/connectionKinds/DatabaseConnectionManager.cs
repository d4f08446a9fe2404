using System.Data.OleDb;
using System.Data;
using raldelio.data.connections;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.data.settings;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.connectionKinds.oleDb;
using cor_bizLibDatabase_blb.connectionKinds.sqlClient;
using cor_bizLibDatabase_blb.connectionKinds.SqlClientEntity;
using cor_bizLibDatabase_blb.classes.instances;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cor_bizLibDatabase_blb.connectionKinds {
    /// <summary>
    /// Base manager and factory. Its query and connection members do no database work; the static
    /// members pick the settings and manager type from a connection kind name.
    /// </summary>
    public class DatabaseConnectionManager {

        protected DbQueryBuilder myDbQueryBuilder;
        protected ConnectionSettings mySettings;

        /// <summary>
        /// Null whenever GetSettings returns null, including when the settings are not OLE DB
        /// settings.
        /// </summary>
        public ConnectionConfiguration Configuration {
            get {
                if(GetSettings() != null) {
                    return GetSettings().Configuration;
                } else {
                    return null;
                }
            }
        }
        public DbQueryBuilder DbQueryBuilder {
            get {
                return myDbQueryBuilder;
            }
        }

        /// <summary>
        /// Create instance of DCM class
        /// </summary>
        /// <param name="aConfiguration"></param>
        /// <param name="aScriptInterpreter"></param>
        /// <param name="aDataModuleDictionary"></param>
        /// <returns></returns>
        public static DatabaseConnectionManager Create(ConnectionConfiguration aConfiguration, ScriptInterpreter aScriptInterpreter = null, DataModuleDictionary aDataModuleDictionary = null) {
            // The kind name is matched case-insensitively. A null configuration, a null kind name
            // or either SQL client kind yields null. Any other name, including unrecognised ones,
            // gets an OLE DB manager.
            switch(aConfiguration?.ConnectionKindUniqueName?.ToLower()) {
                case null:
                case "database$sqlclient":
                case "database$sqlclient_entity":
                    return null;
            }

            return new cor_bizLibDatabase_blb.connectionKinds.oleDb.DatabaseConnectionManager_OleDb(new cor_bizLibDatabase_blb.connectionKinds.oleDb.ConnectionSettings_OleDb(aConfiguration), aScriptInterpreter, aDataModuleDictionary);
        }

        /// <summary>
        /// Create instance of DCM class
        /// </summary>
        /// <param name="aConnectionKind"></param>
        /// <param name="aConnectionString"></param>
        /// <param name="aDatabaseKind"></param>
        /// <param name="aScriptInterpreter"></param>
        /// <param name="aDataModuleDictionary"></param>
        /// <returns></returns>
        public static DatabaseConnectionManager Create(BasicConnectionKind aConnectionKind, string aConnectionString, DatabaseKind aDatabaseKind, ScriptInterpreter aScriptInterpreter = null, DataModuleDictionary aDataModuleDictionary = null) {
            // FileLocal and None yield null. Every other connection kind is built as an OLE DB
            // manager.
            switch(aConnectionKind) {
                case BasicConnectionKind.FileLocal:
                case BasicConnectionKind.None:
                    return null;
            }
            // The kind name is built from the lower-cased enum name, e.g. DatabaseKind.MSSqlServer
            // gives "database$sqlserver".
            ConnectionConfiguration lConfiguration = new ConnectionConfiguration("database$" + aDatabaseKind.ToString().ToLower());
            lConfiguration.OptionDetail.AddAttribute("DatabaseKind", aDatabaseKind.ToString(), raldelio.data.objects.ObjectAttributeValueType.Text);
            lConfiguration.OptionDetail.AddAttribute("ConnectionString", aConnectionString, raldelio.data.objects.ObjectAttributeValueType.Text);
            return new cor_bizLibDatabase_blb.connectionKinds.oleDb.DatabaseConnectionManager_OleDb(new cor_bizLibDatabase_blb.connectionKinds.oleDb.ConnectionSettings_OleDb(lConfiguration), aScriptInterpreter, aDataModuleDictionary);
        }

        /// <summary>
        /// Creates a connection configuration instance for the indicated connection kind.
        /// </summary>
        /// <param name="aKindUniqueName"></param>
        /// <returns></returns>
        public static ConnectionConfiguration CreateConnectionConfiguration(string aKindUniqueName) {
            // Null for any kind name that CreateConnectionSettings does not recognise.
            return CreateConnectionSettings(new ConnectionConfiguration(aKindUniqueName))?.Configuration;
        }
        /// <summary>
        /// Creates a settings instance for the specified connection configuration.
        /// </summary>
        /// <param name="aConnectionConfiguration"></param>
        /// <returns></returns>
        public static ConnectionSettings CreateConnectionSettings(ConnectionConfiguration aConnectionConfiguration) {
            // Only the three database kind names are recognised, in any letter case. A null
            // configuration or any other name yields null.
            switch(aConnectionConfiguration?.ConnectionKindUniqueName?.ToLower()) {
                case "database$sqlclient":
                    return new cor_bizLibDatabase_blb.connectionKinds.sqlClient.ConnectionSettings_SqlClient(aConnectionConfiguration);
                case "database$sqlclient_entity":
                    return new cor_bizLibDatabase_blb.connectionKinds.SqlClientEntity.ConnectionSettings_SqlClient_Entity(aConnectionConfiguration);
                case "database$oledb":
                    return new cor_bizLibDatabase_blb.connectionKinds.oleDb.ConnectionSettings_OleDb(aConnectionConfiguration);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null unless the stored settings are OLE DB settings.
        /// </summary>
        public ConnectionSettings GetSettings() {
            return mySettings as cor_bizLibDatabase_blb.connectionKinds.oleDb.ConnectionSettings_OleDb;
        }

        /// <summary>
        /// This method tries to guess the database kind from a connection string.
        /// </summary>
        /// <returns></returns>
        public static DatabaseKind GuessDatabaseKindFromConnectionString(string aConnectionString) {
            DatabaseKind rDatabaseKind = DatabaseKind.None;
            // aConnectionString must not be null. Upper-casing makes the provider checks
            // case-insensitive.
            aConnectionString = aConnectionString.ToUpper().Trim();
            // The checks run in order and the first match wins. A string containing both
            // "SQLOLEDB" and "POSTGRESQL" gives MSSqlServer. With no match the result stays None.
            if(aConnectionString.Contains("SQLOLEDB")) {
                rDatabaseKind = DatabaseKind.MSSqlServer;
            } else if(aConnectionString.Contains("MSDASQL")) {
                rDatabaseKind = DatabaseKind.MicrosoftAccess;
            } else if(aConnectionString.Contains("MSDAORA")) {
                rDatabaseKind = DatabaseKind.Oracle;
            } else if(aConnectionString.Contains("POSTGRESQL")) {
                rDatabaseKind = DatabaseKind.PostgreSQL;
            }
            return rDatabaseKind;
        }

        #region querying

        /// <summary>
        /// The base versions below return a new TaskLog without touching a database, and
        /// IsConnected reports false.
        /// </summary>
        public virtual TaskLog ExecuteDbDataNonQuery(DbDataQuery aDbDataQuery, System.Collections.Hashtable someInterpretationVariables = null) {
            return new TaskLog();
        }

        public virtual TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref OleDbDataReader aOleDbDataReader, System.Collections.Hashtable someInterpretationVariables = null) {
            return new TaskLog();
        }

        public virtual TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref DataSet aDataSet, System.Collections.Hashtable someInterpretationVariables = null) {
            return new TaskLog();
        }

        public virtual TaskLog GetIdentity(ref long aId) {
            return new TaskLog();
        }

        public virtual TaskLog Open() {
            return new TaskLog();
        }

        public virtual TaskLog Close() {
            return new TaskLog();
        }

        public virtual bool IsConnected() {
            return false;
        }

        /// <summary>
        /// Updates the database from the given data table.
        /// </summary>
        /// <param name="aDataTable"></param>
        /// <returns></returns>
        public virtual TaskLog UpdateDataTable(DbDataQuery aDbDataQuery, System.Data.DataTable aDataTable) {
            return new TaskLog();
        }

        /// <summary>
        /// Updates the database from the given data set.
        /// </summary>
        /// <param name="aDataSet"></param>
        /// <returns></returns>
        public virtual TaskLog UpdateDataSet(DbDataQuery aDbDataQuery, System.Data.DataSet aDataSet, List<string> someTableNames) {
            return new TaskLog();
        }

        #endregion
    }
}
