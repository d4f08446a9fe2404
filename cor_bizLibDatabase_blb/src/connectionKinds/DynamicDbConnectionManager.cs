/*
 * Keeps one current DatabaseConnectionManager and forwards query, identity, open, close and fill
 * calls to it, so a caller can switch the target database at run time without holding the manager
 * itself. OpenDataModule looks up a connection configuration by data module name and connection
 * kind in the DataModuleDictionary, while OpenConnectionString starts from a raw connection
 * string. Both create the manager with the shared ScriptInterpreter and dictionary and then call
 * Open. Every forwarding method first checks for a current manager; without one it returns a new
 * empty TaskLog, or false from IsConnected.
 */
#region Libraries

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using raldelio.data.connections;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.system.script;
using raldelio.system.tracking;

using cor_bizLibDatabase_blb.classes.instances;

#endregion

namespace cor_bizLibDatabase_blb.connectionKinds
{
    /// <summary>
    /// Deriving from MarshalByRefObject means a caller in another application domain holds a proxy,
    /// and every call runs on this one instance and its current manager.
    /// </summary>
    [Serializable]
    public class DynamicDbConnectionManager : MarshalByRefObject
    {
        #region Variables Declaration

        /// <summary>
        /// Null until one of the two open methods creates a manager, and set back to null at the
        /// start of OpenDataModule. While it is null each forwarding method returns an empty
        /// TaskLog, which carries no error.
        /// </summary>
        private DatabaseConnectionManager myCurrentConnectionManager;
        /// <summary>
        /// Passed unchanged into every DatabaseConnectionManager.Create call made here.
        /// </summary>
        private ScriptInterpreter myScriptInterpreter;
        /// <summary>
        /// May be null: OpenDataModule then fails with an error log, while OpenConnectionString
        /// still works and passes the null on to the new manager.
        /// </summary>
        private DataModuleDictionary myDataModuleDictionary;

        #endregion

        #region Properties Declaration

        public DataModuleDictionary DataModuleDictionary
        {
            get { return myDataModuleDictionary; }
            set { myDataModuleDictionary = value; }
        }

        /// <summary>
        /// Read-only here; only OpenDataModule and OpenConnectionString replace it.
        /// </summary>
        public DatabaseConnectionManager CurrentConnectionManager
        {
            get { return myCurrentConnectionManager; }
        }

        #endregion

        #region Constructors *_traditional_*

        public DynamicDbConnectionManager(ScriptInterpreter aScriptInterpreter, DataModuleDictionary aDataModuleDictionary = null)
        {
            this.DataModuleDictionary = aDataModuleDictionary;
            myScriptInterpreter = aScriptInterpreter;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returning null gives the remoting proxy an infinite lease, so the object is not
        /// collected when a default idle lease runs out while clients still hold proxies.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region DDL Database Queries

        /// <summary>
        /// With no current manager the returned log is empty and looks like success, so call
        /// IsConnected first when that difference matters.
        /// </summary>
        public TaskLog ExecuteDbDataNonQuery(DbDataQuery aDbDataQuery, System.Collections.Hashtable someInterpretationVariables = null)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.ExecuteDbDataNonQuery(aDbDataQuery, someInterpretationVariables);
            }

            return new TaskLog();
        }

        /// <summary>
        /// The reader is assigned only if the manager runs the query; otherwise the caller's
        /// variable keeps its earlier value.
        /// </summary>
        public TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref OleDbDataReader aOleDbDataReader, System.Collections.Hashtable someInterpretationVariables = null)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.ExecuteDbDataQuery(aDbDataQuery, ref aOleDbDataReader, someInterpretationVariables);
            }

            return new TaskLog();
        }

        /// <summary>
        /// The DataSet is passed through by ref, so the caller sees whichever DataSet the manager
        /// assigns.
        /// </summary>
        public TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref DataSet aDataSet, System.Collections.Hashtable someInterpretationVariables = null)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.ExecuteDbDataQuery(aDbDataQuery, ref aDataSet, someInterpretationVariables);
            }

            return new TaskLog();
        }

        #endregion

        #region DML Connection Methods

        /// <summary>
        /// aId changes only if the manager sets it; with no manager it keeps the caller's value.
        /// </summary>
        public TaskLog GetIdentity(ref long aId)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.GetIdentity(ref aId);
            }

            return new TaskLog();
        }

        /// <summary>
        /// Reopens the current manager with its stored settings; without a manager nothing is
        /// opened.
        /// </summary>
        public TaskLog Open()
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.Open();
            }

            return new TaskLog();
        }

        public TaskLog OpenDataModule(string aDataModuleName, BasicConnectionKind aConnectionKind)
        {
            TaskLog tTaskLog = new TaskLog();

            // Cleared before any check, so a failed lookup leaves no connection current and later
            // calls become no-ops instead of reaching the previous database.
            myCurrentConnectionManager = null;

            if (DataModuleDictionary == null)
            {
                tTaskLog.AddTaskError("Data module dictionary missing.", TaskResult.TaskResultCriticality.VeryHigh, "", "");
                return tTaskLog;
            }

            // Example: a module name the dictionary does not know yields null here and an error
            // log, and no manager is created.
            ConnectionConfiguration tCurrentConnectionSettings = DataModuleDictionary.GetInstanceConnection(aDataModuleName, aConnectionKind);

            if (tCurrentConnectionSettings == null)
            {
                tTaskLog.AddTaskError("Could not find the connection configuration.", TaskResult.TaskResultCriticality.VeryHigh,
                    "", "Could not find the connection configuration related to the data module '" + aDataModuleName + "'.");
                return tTaskLog;
            }

            // The manager stays current even if Open then fails; Open's log is returned as it is
            // and reports the reason.
            myCurrentConnectionManager = DatabaseConnectionManager.Create(DataModuleDictionary.GetInstanceConnection(aDataModuleName, aConnectionKind), myScriptInterpreter, DataModuleDictionary);

            return Open();
        }

        public TaskLog OpenConnectionString(BasicConnectionKind aConnectionKind, DatabaseKind aDatabaseKind, string aConnectionString)
        {
            TaskLog tTaskLog = new TaskLog();

            // Unlike OpenDataModule, an empty string returns before the current manager is
            // touched, so an earlier connection stays current.
            if (String.IsNullOrEmpty(aConnectionString))
            {
                tTaskLog.AddTaskError("Connection string missing.", TaskResult.TaskResultCriticality.VeryHigh, "", "");
                return tTaskLog;
            }

            myCurrentConnectionManager = DatabaseConnectionManager.Create(aConnectionKind, aConnectionString, aDatabaseKind, myScriptInterpreter, DataModuleDictionary);

            return Open();
        }

        public TaskLog Close()
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.Close();
            }

            return new TaskLog();
        }

        /// <summary>
        /// False both when no manager exists and when the manager reports itself not connected.
        /// </summary>
        public bool IsConnected()
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.IsConnected();
            }

            return false;
        }

        #endregion

        #region Data Manipulation Methods

        /// <summary>
        /// Fills the given datatable through the given query.
        /// </summary>
        /// <param name="aDbDataQuery"></param>
        /// <param name="aDataTable"></param>
        /// <returns>A task log.</returns>
        public virtual TaskLog UpdateDataTable(DbDataQuery aDbDataQuery, DataTable aDataTable)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.UpdateDataTable(aDbDataQuery, aDataTable);
            }

            return new TaskLog();
        }

        /// <summary>
        /// Fills the given dataset through the given query.
        /// </summary>
        /// <param name="aDbDataQuery"></param>
        /// <param name="aDataSet"></param>
        /// <param name="someTableNames"></param>
        /// <returns>A task log.</returns>
        public TaskLog UpdateDataSet(DbDataQuery aDbDataQuery, DataSet aDataSet, List<string> someTableNames)
        {
            if (myCurrentConnectionManager != null)
            {
                return myCurrentConnectionManager.UpdateDataSet(aDbDataQuery, aDataSet, someTableNames);
            }

            return new TaskLog();
        }

        #endregion

        #endregion
    }
}
