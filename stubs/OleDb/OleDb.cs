// A stand-in for the OLE DB classes of System.Data (System.Data.OleDb), whose providers exist on
// Windows only (under Mono `new OleDbConnection` throws). It acts as a PostgreSQL OLE DB provider
// and hands every call on to Npgsql. The classes are declared in the global namespace so that they
// take precedence over a file's `using System.Data.OleDb;`; on Windows this project is not
// referenced and the real classes are used. Only the members that the parts call are here.

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

/// <summary>
/// Stand-in for System.Data.OleDb.OleDbConnection over an NpgsqlConnection. The OLE DB connection
/// string is translated: Provider is dropped, Data Source is the host, Location or Initial Catalog
/// the database, User ID the user name; other keys (Port, Password, ...) are handed on as written.
/// </summary>
public class OleDbConnection : IDisposable
{
    private readonly NpgsqlConnection myConnection;

    public OleDbConnection(string aConnectionString)
    {
        myConnection = new NpgsqlConnection(ToNpgsqlConnectionString(aConnectionString));
    }

    internal NpgsqlConnection NpgsqlConnection { get { return myConnection; } }

    public ConnectionState State { get { return myConnection.State; } }

    public void Open() { myConnection.Open(); }

    public void Close() { myConnection.Close(); }

    public void Dispose() { myConnection.Dispose(); }

    public OleDbCommand CreateCommand() { return new OleDbCommand(myConnection.CreateCommand()); }

    /// <summary>
    /// Answers the Tables, Columns and Primary_Keys schema rowsets from information_schema. The
    /// restrictions follow the OLE DB order (catalog, schema, table[, column]); null means none.
    /// </summary>
    public DataTable GetOleDbSchemaTable(Guid aSchema, object[] someRestrictions)
    {
        string lSql;
        string[] lColumns;
        if (aSchema == OleDbSchemaGuid.Tables)
        {
            lSql = "SELECT table_catalog AS \"TABLE_CATALOG\", table_schema AS \"TABLE_SCHEMA\", table_name AS \"TABLE_NAME\", table_type AS \"TABLE_TYPE\" FROM information_schema.tables";
            lColumns = new[] { "table_catalog", "table_schema", "table_name", "table_type" };
        }
        else if (aSchema == OleDbSchemaGuid.Columns)
        {
            lSql = "SELECT table_catalog AS \"TABLE_CATALOG\", table_schema AS \"TABLE_SCHEMA\", table_name AS \"TABLE_NAME\", column_name AS \"COLUMN_NAME\", ordinal_position AS \"ORDINAL_POSITION\", data_type AS \"DATA_TYPE\" FROM information_schema.columns";
            lColumns = new[] { "table_catalog", "table_schema", "table_name", "column_name" };
        }
        else if (aSchema == OleDbSchemaGuid.Primary_Keys)
        {
            lSql = "SELECT k.table_catalog AS \"TABLE_CATALOG\", k.table_schema AS \"TABLE_SCHEMA\", k.table_name AS \"TABLE_NAME\", k.column_name AS \"COLUMN_NAME\", k.ordinal_position AS \"ORDINAL\" FROM information_schema.key_column_usage k JOIN information_schema.table_constraints c ON c.constraint_name = k.constraint_name AND c.table_schema = k.table_schema AND c.constraint_type = 'PRIMARY KEY'";
            lColumns = new[] { "k.table_catalog", "k.table_schema", "k.table_name" };
        }
        else
        {
            throw new NotSupportedException("Schema rowset " + aSchema + " is not answered by the OLE DB stand-in.");
        }

        using (NpgsqlCommand lCommand = myConnection.CreateCommand())
        {
            List<string> lConditions = new List<string>();
            for (int i = 0; someRestrictions != null && i < someRestrictions.Length && i < lColumns.Length; i++)
            {
                if (someRestrictions[i] == null) continue;
                lConditions.Add(lColumns[i] + " = @p" + i);
                lCommand.Parameters.AddWithValue("p" + i, someRestrictions[i].ToString());
            }
            lCommand.CommandText = lSql + (lConditions.Count > 0 ? " WHERE " + String.Join(" AND ", lConditions) : "");
            DataTable lTable = new DataTable();
            using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(lCommand))
            {
                lAdapter.Fill(lTable);
            }
            return lTable;
        }
    }

    private static string ToNpgsqlConnectionString(string aConnectionString)
    {
        DbConnectionStringBuilder lSource = new DbConnectionStringBuilder { ConnectionString = aConnectionString ?? "" };
        NpgsqlConnectionStringBuilder lTarget = new NpgsqlConnectionStringBuilder();
        foreach (string lKey in lSource.Keys)
        {
            string lValue = lSource[lKey].ToString();
            switch (lKey.ToLowerInvariant())
            {
                case "provider": break;
                case "data source": lTarget.Host = lValue; break;
                case "location":
                case "initial catalog": lTarget.Database = lValue; break;
                case "user id": lTarget.Username = lValue; break;
                default: lTarget[lKey] = lValue; break;
            }
        }
        return lTarget.ConnectionString;
    }
}

/// <summary>
/// Stand-in for System.Data.OleDb.OleDbCommand. The provider answers SELECT @@IDENTITY with the
/// last value a sequence gave in the session (lastval()), as identity columns use sequences.
/// </summary>
public class OleDbCommand : IDisposable
{
    private readonly NpgsqlCommand myCommand;

    internal OleDbCommand(NpgsqlCommand aCommand) { myCommand = aCommand; }

    internal NpgsqlCommand NpgsqlCommand { get { return myCommand; } }

    public string CommandText
    {
        get { return myCommand.CommandText; }
        set { myCommand.CommandText = value == null ? null : Regex.Replace(value, "@@IDENTITY", "lastval()", RegexOptions.IgnoreCase); }
    }

    public CommandType CommandType
    {
        get { return myCommand.CommandType; }
        set { myCommand.CommandType = value; }
    }

    public int ExecuteNonQuery() { return myCommand.ExecuteNonQuery(); }

    public object ExecuteScalar() { return myCommand.ExecuteScalar(); }

    public OleDbDataReader ExecuteReader() { return new OleDbDataReader(myCommand.ExecuteReader()); }

    public void Dispose() { myCommand.Dispose(); }
}

/// <summary>
/// Stand-in for System.Data.OleDb.OleDbDataReader over an NpgsqlDataReader. It must be closed
/// before the connection runs another command.
/// </summary>
public class OleDbDataReader : IDisposable
{
    private readonly NpgsqlDataReader myReader;

    internal OleDbDataReader(NpgsqlDataReader aReader) { myReader = aReader; }

    public object this[string aName] { get { return myReader[aName]; } }

    public bool Read() { return myReader.Read(); }

    public void Close() { myReader.Close(); }

    public void Dispose() { myReader.Dispose(); }
}

/// <summary>
/// Stand-in for System.Data.OleDb.OleDbDataAdapter over an NpgsqlDataAdapter.
/// </summary>
public class OleDbDataAdapter
{
    public OleDbDataAdapter() { }

    public OleDbDataAdapter(OleDbCommand aSelectCommand) { SelectCommand = aSelectCommand; }

    public OleDbCommand SelectCommand { get; set; }

    public DataTableMappingCollection TableMappings { get; } = new DataTableMappingCollection();

    public int Fill(DataSet aDataSet)
    {
        using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(SelectCommand.NpgsqlCommand))
        {
            foreach (DataTableMapping lMapping in TableMappings)
                lAdapter.TableMappings.Add(lMapping.SourceTable, lMapping.DataSetTable);
            return lAdapter.Fill(aDataSet);
        }
    }

    public int Fill(DataSet aDataSet, string aSrcTable)
    {
        using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(SelectCommand.NpgsqlCommand))
        {
            return lAdapter.Fill(aDataSet, aSrcTable);
        }
    }

    public int Fill(DataTable aDataTable)
    {
        using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(SelectCommand.NpgsqlCommand))
        {
            return lAdapter.Fill(aDataTable);
        }
    }
}

/// <summary>
/// Stand-in for System.Data.OleDb.OleDbSchemaGuid: the schema rowsets that OleDbConnection answers.
/// </summary>
public sealed class OleDbSchemaGuid
{
    public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Primary_Keys = new Guid("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
}
