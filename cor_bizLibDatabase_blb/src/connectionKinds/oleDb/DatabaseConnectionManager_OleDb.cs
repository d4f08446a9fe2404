/*
 * Runs queries over a single OleDbConnection for the OleDb connection kind. Open builds the
 * connection from the inherited settings' connection string and replaces any earlier one. Each
 * query method asks the inherited query builder to turn a simple or advanced DbDataQuery into SQL
 * text, runs it as a text command, and records failures as exceptions in the returned TaskLog
 * instead of throwing. The non-query method and the reader query first evaluate the query's
 * execution condition with the builder's script interpreter. The meta helpers read table, column
 * and primary key lists from the provider's schema rowsets.
 */
#region Libraries

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

using raldelio.data.database.query;
using raldelio.system.tracking;

#endregion

namespace cor_bizLibDatabase_blb.connectionKinds.oleDb
{
    public class DatabaseConnectionManager_OleDb : DatabaseConnectionManager
    {
        #region Variables Declaration

        /// <summary>
        /// Null until the first Open, and each Open replaces it with a new object; while it is null
        /// every query method logs DBCONNECTION_NOTINITIALIZED. A closed but non-null connection
        /// passes that check, and the command then fails inside the try block and is logged there.
        /// </summary>
        private OleDbConnection myOleDbConnection;

        #endregion

        #region Constructors & Destructors

        public DatabaseConnectionManager_OleDb()
        {
        }

        /// <summary>
        /// Stores the settings in the inherited field and creates a query builder for the settings'
        /// database kind; with null settings no builder is created, and Open later reports the
        /// missing configuration.
        /// </summary>
        public DatabaseConnectionManager_OleDb(ConnectionSettings_OleDb aConfigurationSettings, raldelio.system.script.ScriptInterpreter aScriptInterpreter, classes.instances.DataModuleDictionary aDataModuleDictionary = null)
        {
            mySettings = aConfigurationSettings;

            if (aConfigurationSettings != null)
            {
                myDbQueryBuilder = DbQueryBuilder.Create(aConfigurationSettings.DatabaseKind, aScriptInterpreter, aDataModuleDictionary);
            }
        }

        #endregion

        #region Methods

        #region Get

        /// <summary>
        /// Returns null when the stored settings are not OleDb settings; Open reads the connection
        /// string through this cast, so the settings must be ConnectionSettings_OleDb.
        /// </summary>
        public ConnectionSettings_OleDb GetSettings()
        {
            return mySettings as ConnectionSettings_OleDb;
        }

        #endregion

        #region Execute Database Query

        /// <summary>
        /// Runs only when the query is non-null and either has no execution condition or the
        /// condition, evaluated as a literal with the given variables and upper-cased, equals
        /// exactly %TRUE(). For example %true() runs, while TRUE is skipped. A skipped query
        /// returns an empty log, just as a success does.
        /// </summary>
        public override TaskLog ExecuteDbDataNonQuery(DbDataQuery aDbDataQuery, System.Collections.Hashtable someInterpretationVariables = null)
        {
            // Declared outside the try block so the catch can quote the SQL in its message; it
            // stays empty if the query is neither simple nor advanced.
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for connection
            if (
                (aDbDataQuery != null) &&
                (
                    (aDbDataQuery.ExecutionCondition == null) ||
                    (aDbDataQuery.ExecutionCondition.GetValue(raldelio.system.script.DataExpressionKind.Literal, myDbQueryBuilder.ScriptInterpreter, someInterpretationVariables).ToUpper() == "%TRUE()")
                )
            )
            {
                if (myOleDbConnection == null)
                {
                    tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
                }
                else
                {
                    OleDbCommand tOleDbCommand = null;

                    //Step 2: Execute query
                    try
                    {
                        //Step 1: Build command
                        if (aDbDataQuery is DbDataQuerySimple)
                        {
                            myDbQueryBuilder.BuildQuery((DbDataQuerySimple)aDbDataQuery, someInterpretationVariables, out tCommandString);
                        }
                        else if (aDbDataQuery is DbDataQueryAdvanced)
                        {
                            myDbQueryBuilder.BuildQuery((DbDataQueryAdvanced)aDbDataQuery, someInterpretationVariables, out tCommandString);
                        }

                        tOleDbCommand = myOleDbConnection.CreateCommand();

                        if (!tTaskLog.HasTaskErrorsOrExceptions())
                        {
                            tOleDbCommand.CommandText = tCommandString;
                            tOleDbCommand.CommandType = CommandType.Text;

                            // ExecuteNonQuery returns the number of affected rows, or -1 for
                            // statements such as DDL, and this is stored as text under the
                            // LINENUMBER attribute of the task detail.
                            tTaskLog.Task.Detail.AddAttribute("LINENUMBER", tOleDbCommand.ExecuteNonQuery().ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        // Execution failures, including a closed connection or an empty command
                        // text, are logged as very high exceptions with the attempted SQL and do
                        // not propagate to the caller.
                        tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                    }
                }
            }

            // On success the log holds only the LINENUMBER attribute; otherwise it holds a single
            // error or exception.
            return tTaskLog;
        }

        public override TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref OleDbDataReader aOleDbDataReader, System.Collections.Hashtable someInterpretationVariables = null)
        {
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for connection
            if (
                (aDbDataQuery != null) &&
                (
                    (aDbDataQuery.ExecutionCondition == null) ||
                    (aDbDataQuery.ExecutionCondition.GetValue(raldelio.system.script.DataExpressionKind.Literal, myDbQueryBuilder.ScriptInterpreter, someInterpretationVariables).ToUpper() == "%TRUE()")
                )
            )
            {
                if (myOleDbConnection == null)
                {
                    tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
                }
                else
                {
                    OleDbCommand tOleDbCommand = null;

                    //Step 2: Execute query
                    try
                    {
                        tOleDbCommand = myOleDbConnection.CreateCommand();

                        if (aDbDataQuery is DbDataQuerySimple)
                        {
                            // Here the builder's results are merged into the log, so a build error
                            // stops execution at the check below and leaves the caller's reader
                            // untouched.
                            tTaskLog.AddTaskResults(myDbQueryBuilder.BuildQuery((DbDataQuerySimple)aDbDataQuery, someInterpretationVariables, out tCommandString));
                        }
                        else if (aDbDataQuery is DbDataQueryAdvanced)
                        {
                            tTaskLog.AddTaskResults(myDbQueryBuilder.BuildQuery((DbDataQueryAdvanced)aDbDataQuery, someInterpretationVariables, out tCommandString));
                        }

                        if (!tTaskLog.HasTaskErrorsOrExceptions())
                        {
                            tOleDbCommand.CommandText = tCommandString;
                            tOleDbCommand.CommandType = CommandType.Text;

                            // The caller owns the returned reader and must close it; ExecuteReader
                            // with no CommandBehavior leaves the connection open after the reader
                            // closes.
                            aOleDbDataReader = tOleDbCommand.ExecuteReader();
                        }
                    }
                    catch (Exception e)
                    {
                        tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                    }
                }
            }

            return tTaskLog;
        }

        /// <summary>
        /// No execution condition is evaluated here. A null query, or one of neither kind, builds
        /// no SQL, and Fill then fails on the empty command text inside the try block.
        /// </summary>
        public override TaskLog ExecuteDbDataQuery(DbDataQuery aDbDataQuery, ref DataSet aDataSet, System.Collections.Hashtable someInterpretationVariables = null)
        {
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for connection
            if (myOleDbConnection == null)
            {
                tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
            }
            else
            {
                OleDbCommand tOleDbCommand = null;

                try
                {
                    //Step 1: Execute query
                    tOleDbCommand = myOleDbConnection.CreateCommand();

                    if (aDbDataQuery is DbDataQuerySimple)
                    {
                        myDbQueryBuilder.BuildQuery((DbDataQuerySimple)aDbDataQuery, someInterpretationVariables, out tCommandString);
                    }
                    else if (aDbDataQuery is DbDataQueryAdvanced)
                    {
                        myDbQueryBuilder.BuildQuery((DbDataQueryAdvanced)aDbDataQuery, someInterpretationVariables, out tCommandString);
                    }

                    if (!tTaskLog.HasTaskErrorsOrExceptions())
                    {
                        tOleDbCommand.CommandText = tCommandString;
                        tOleDbCommand.CommandType = CommandType.Text;

                        var adapter = new OleDbDataAdapter();
                        adapter.SelectCommand = tOleDbCommand;

                        // The caller's reference is replaced by a new DataSet before Fill, so
                        // earlier contents are never merged, and a failed Fill still returns the
                        // new, empty DataSet.
                        aDataSet = new System.Data.DataSet();

                        // The first result set becomes table TABLE; further result sets become
                        // TABLE1, TABLE2 and so on.
                        adapter.Fill(aDataSet, "TABLE");
                    }
                }
                catch (Exception e)
                {
                    tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                }
            }

            return tTaskLog;
        }


        #endregion

        #region DML (Data Manipulation Language)

        /// <summary>
        /// Opens database connection based on OleDbConnectionString of current configuration settings. If already an
        /// open connection exists this method will close that connection first.
        /// </summary>
        /// <returns>A task log.</returns>
        public override TaskLog Open()
        {
            TaskLog tTaskLog = new TaskLog();

            if (mySettings == null)
            {
                tTaskLog.AddTaskError("Configuration missing.", TaskResult.TaskResultCriticality.VeryHigh, "", "No configuration was specified.");
            }
            else
            {
                try
                {
                    // Only a connection that is not already Closed is closed; the old object is
                    // then replaced, not disposed.
                    if (myOleDbConnection != null && myOleDbConnection.State != System.Data.ConnectionState.Closed) myOleDbConnection.Close();

                    // If Open throws, the field already holds the new, unopened connection, so
                    // IsConnected returns false and later queries fail inside their try blocks.
                    myOleDbConnection = new OleDbConnection(this.GetSettings().ConnectionString);
                    myOleDbConnection.Open();
                }
                catch (Exception e)
                {
                    // The message names the action only; the connection string is not written to
                    // the log.
                    tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to open the configured connection.");
                }
            }

            return tTaskLog;
        }

        public override TaskLog Close()
        {
            TaskLog tTaskLog = new TaskLog();

            try
            {
                // The connection object is kept, so IsConnected becomes false and the next Open
                // builds a fresh one; closing an already closed connection has no effect.
                if (myOleDbConnection != null) myOleDbConnection.Close();
            }
            catch (Exception e)
            {
                tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Closing the current connection.");
            }

            return tTaskLog;
        }

        #endregion

        #region Additional

        /// <summary>
        /// Returns connected state.
        /// </summary>
        /// <returns>true if connected, otherwise false.</returns>
        public override bool IsConnected()
        {
            if (myOleDbConnection != null)
            {
                // Only the Open state counts as connected.
                return myOleDbConnection.State == System.Data.ConnectionState.Open;
            }

            return false;
        }

        public override TaskLog GetIdentity(ref long aId)
        {
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for connection
            if (myOleDbConnection == null)
            {
                tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
            }
            else
            {
                OleDbCommand tOleDbCommand = null;

                //Step 2: Execute query
                try
                {
                    tOleDbCommand = myOleDbConnection.CreateCommand();

                    // @@IDENTITY returns the last identity value generated on this connection, so
                    // this call must follow the insert on the same connection; a new Open starts a
                    // new session.
                    tOleDbCommand.CommandText = "SELECT @@IDENTITY;";
                    tOleDbCommand.CommandType = CommandType.Text;

                    // The scalar is read as text and parsed as an int. A NULL identity gives an
                    // empty string and a value above Int32.MaxValue overflows; both throw into the
                    // catch and leave aId unchanged.
                    aId = int.Parse(tOleDbCommand.ExecuteScalar().ToString());
                }
                catch (Exception e)
                {
                    tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                }
            }

            return tTaskLog;
        }

        /// <summary>
        /// Fills the given datatable through the given query.
        /// </summary>
        /// <param name="aDbDataQuery"></param>
        /// <param name="aDataTable"></param>
        /// <returns>A task log.</returns>
        public override TaskLog UpdateDataTable(DbDataQuery aDbDataQuery, DataTable aDataTable)
        {
            // No execution condition is evaluated here, and a query of neither kind leaves the
            // command text empty, so the fill fails and the failure is logged.
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for data table
            if (aDataTable == null)
            {
                // A null table returns an empty log without touching the connection.
                return tTaskLog;
            }
            else
            {
                //Step 2: Check for connection
                if (myOleDbConnection == null)
                {
                    tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
                }
                else
                {
                    OleDbCommand tOleDbCommand = null;
                    OleDbDataAdapter tOleDbDataAdapter = null;

                    try
                    {
                        //Step 1: Build command
                        tOleDbCommand = myOleDbConnection.CreateCommand();

                        if (aDbDataQuery is DbDataQuerySimple)
                        {
                            // The interpretation variables are passed as null, so the builder gets
                            // no caller-supplied variables.
                            myDbQueryBuilder.BuildQuery((DbDataQuerySimple)aDbDataQuery, null, out tCommandString);
                        }
                        else if (aDbDataQuery is DbDataQueryAdvanced)
                        {
                            myDbQueryBuilder.BuildQuery((DbDataQueryAdvanced)aDbDataQuery, null, out tCommandString);
                        }

                        if (!tTaskLog.HasTaskErrorsOrExceptions())
                        {
                            tOleDbCommand.CommandText = tCommandString;
                            tOleDbCommand.CommandType = CommandType.Text;

                            tOleDbDataAdapter = new OleDbDataAdapter(tOleDbCommand);
                            // Fill adds rows to the existing table and creates columns as needed;
                            // rows that match an existing primary key are refreshed rather than
                            // duplicated.
                            tOleDbDataAdapter.Fill(aDataTable);
                        }
                    }
                    catch (Exception e)
                    {
                        tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                    }
                }
            }

            return tTaskLog;
        }

        /// <summary>
        /// Fills the given dataset through the given query.
        /// </summary>
        /// <param name="aDbDataQuery"></param>
        /// <param name="aDataSet"></param>
        /// <param name="someTableNames"></param>
        /// <returns>A task log.</returns>
        public override TaskLog UpdateDataSet(DbDataQuery aDbDataQuery, DataSet aDataSet, List<string> someTableNames)
        {
            // Fill writes into the caller's DataSet through the table mappings, so existing tables
            // with the mapped names receive the rows and no new tables are created for them.
            string tCommandString = "";
            TaskLog tTaskLog = new TaskLog();

            //Step 1: Check for data set
            if (aDataSet == null)
            {
                // A null DataSet returns an empty log before the connection is checked.
                return tTaskLog;
            }
            else
            {
                //Step 2: Check for connection
                if (myOleDbConnection == null)
                {
                    tTaskLog.AddTaskError(TaskResult.TaskResultCriticality.VeryHigh, "", "DBCONNECTION_NOTINITIALIZED");
                }
                else
                {
                    OleDbCommand tOleDbCommand = null;
                    OleDbDataAdapter tOleDbDataAdapter = null;

                    try
                    {
                        //Step 1: Build command
                        tOleDbCommand = myOleDbConnection.CreateCommand();

                        if (aDbDataQuery is DbDataQuerySimple)
                        {
                            myDbQueryBuilder.BuildQuery((DbDataQuerySimple)aDbDataQuery, null, out tCommandString);
                        }
                        else if (aDbDataQuery is DbDataQueryAdvanced)
                        {
                            myDbQueryBuilder.BuildQuery((DbDataQueryAdvanced)aDbDataQuery, null, out tCommandString);
                        }

                        if (!tTaskLog.HasTaskErrorsOrExceptions())
                        {
                            tOleDbCommand.CommandText = tCommandString;
                            tOleDbCommand.CommandType = CommandType.Text;

                            tOleDbDataAdapter = new OleDbDataAdapter(tOleDbCommand);

                            // Maps the adapter's default source names to the caller's names in
                            // order: Orders and Lines map Table to Orders and Table1 to Lines.
                            // Result sets beyond the list keep default names such as Table2.
                            for (int i = 0; i < someTableNames.Count; i++)
                            {
                                tOleDbDataAdapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, someTableNames[i]);
                            }

                            // An empty list skips the fill, so nothing is read; a null list throws
                            // on Count, and the catch logs it.
                            if (someTableNames.Count > 0) tOleDbDataAdapter.Fill(aDataSet);
                        }
                    }
                    catch (Exception e)
                    {
                        tTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "", "Trying to execute the following query: '" + tCommandString + "'.");
                    }
                }
            }

            return tTaskLog;
        }

        #endregion

        #region Meta Helper

        public List<string> GetTableColumns(string aDataModuleName, string aOwnerName, string aTableName)
        {
            DataTable tOleDbDataTable = GetTableColumnsDataTable(aDataModuleName, aOwnerName, aTableName);
            List<string> tStringList = new List<string>();

            if (tOleDbDataTable != null)
            {
                // Rows are sorted by ORDINAL_POSITION, so the names come back in the order of the
                // table definition rather than in the provider's row order.
                var tRowList = tOleDbDataTable.Rows.Cast<DataRow>().Select(x => x).OrderBy(x => x["ORDINAL_POSITION"]).ToList();

                foreach (DataRow tRow in tRowList)
                {
                    tStringList.Add(tRow["COLUMN_NAME"].ToString());
                }
            }

            return tStringList;
        }

        /// <summary>
        /// The restriction array follows the OLE DB order catalog, schema, table. The data module
        /// name fills the catalog slot, the owner fills the schema slot and the table name fills the
        /// table slot. A null entry means no restriction. The connection must be open, or the call
        /// throws; this method has no try/catch.
        /// </summary>
        public DataTable GetTableColumnsDataTable(string aDataModuleName, string aOwnerName, string aTableName)
        {
            // The fourth slot is the column name; null there returns every column of the table.
            DataTable tOleDbDataTable = myOleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,
                                                new object[] { aDataModuleName, aOwnerName, aTableName, null });

            return tOleDbDataTable;
        }

        public List<string> GetTables(string aDataModuleName, string aOwnerName)
        {
            DataTable tOleDbDataTable = GetTableDataTable(aDataModuleName, aOwnerName);
            List<string> tStringList = new List<string>();

            if (tOleDbDataTable != null)
            {
                foreach (DataRow tRow in tOleDbDataTable.Rows)
                {
                    // No TABLE_TYPE restriction is given, so views and system tables appear
                    // alongside ordinary tables.
                    tStringList.Add(tRow["TABLE_NAME"].ToString());
                }
            }

            return tStringList;
        }

        public DataTable GetTableDataTable(string aDataModuleName, string aOwnerName)
        {
            // The restrictions fill catalog, schema and table; the null table slot and the omitted
            // table-type slot list every table of the schema. Like the other schema calls, this
            // needs an open connection and throws otherwise.
            DataTable tOleDbDataTable = myOleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                                                new object[] { aDataModuleName, aOwnerName, null });

            return tOleDbDataTable;
        }

        public DataTable GetPrimaryKeysTable(string aDataModuleName, string aOwnerName, string aTableName)
        {
            // Restricted to one table; a composite key gives one row per key column.
            DataTable tOleDbDataTable = myOleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys,
                                                new object[] { aDataModuleName, aOwnerName, aTableName });

            return tOleDbDataTable;
        }

        #endregion

        #endregion
    }
}
