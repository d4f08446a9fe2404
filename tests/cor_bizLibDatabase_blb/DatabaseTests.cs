/*
 * Sets up a PostgreSQL schema and a data module dictionary file once, then checks the database
 * layer against them. `PostgreSqlFixture` recreates schema TESTDB with tables ITEMS and KINDS and
 * writes a dictionary entry that points at it. The tests open that module through
 * `DynamicDbConnectionManager` and run inserts, selects, updates, deletes, joins and unions on it.
 * Other tests check the SQL text built for MS SQL Server, and the Sql script words run through
 * `ScriptInterpreter`. All tests share the fixture's rows, so a test that counts rows clears ITEMS
 * first, and each opened manager is closed at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using raldelio.data;
using raldelio.data.connections;
using raldelio.data.context;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.classes.instances;
using cor_bizLibDatabase_blb.connectionKinds;
using cor_bizLibDatabase_blb.connectionKinds.oleDb;
using cor_bizLibDatabase_blb.context;
using cor_runtime_wdl.business.universe;
using pbl_bizLibSession_blb.dataqueries;
using Xunit;

namespace Tests.cor_bizLibDatabase_blb
{
	/// <summary>
	/// A PostgreSQL server on 127.0.0.1 (port PGPORT, user PGUSER, trust login; .ci/run starts
	/// one) holds schema TESTDB, the data module of the tests, reached through the OLE DB stand-in.
	/// </summary>
	public class PostgreSqlFixture
	{
		/// <summary>
		/// Port and user come from PGPORT and PGUSER, falling back to 5432 and postgres. The same
		/// string goes into the dictionary file and into the kind-guessing test, which expects this
		/// provider name to be read as PostgreSQL.
		/// </summary>
		public readonly string ConnectionString = "Provider=PostgreSQL OLE DB Provider;Data Source=127.0.0.1;Port="
			+ (Environment.GetEnvironmentVariable("PGPORT") ?? "5432") + ";Location=postgres;User ID=" + (Environment.GetEnvironmentVariable("PGUSER") ?? "postgres");
		/// <summary>
		/// A fresh GUID in the name keeps each fixture's dictionary file apart from any other in
		/// the temp folder.
		/// </summary>
		public readonly string DictionaryPath = Path.Combine(Path.GetTempPath(), "datamodules_" + Guid.NewGuid().ToString("N") + ".xml");

		public PostgreSqlFixture()
		{
			using (OleDbConnection lConnection = new OleDbConnection(ConnectionString))
			{
				lConnection.Open();
				OleDbCommand lCommand = lConnection.CreateCommand();
				// Dropping the schema with CASCADE first makes every fixture start from an empty
				// ITEMS table. ID is serial, which gives GetIdentity a value to read. KINDS holds
				// the three labels used by the join and union tests.
				lCommand.CommandText = "DROP SCHEMA IF EXISTS \"TESTDB\" CASCADE; CREATE SCHEMA \"TESTDB\";"
					+ " CREATE TABLE \"TESTDB\".\"ITEMS\" (\"ID\" serial PRIMARY KEY, \"KIND\" text, \"QTY\" int);"
					+ " CREATE TABLE \"TESTDB\".\"KINDS\" (\"NAME\" text, \"LABEL\" text);"
					+ " INSERT INTO \"TESTDB\".\"KINDS\" VALUES ('a', 'Apple'), ('b', 'Bean'), ('c', 'Corn');";
				lCommand.ExecuteNonQuery();
			}
			// The connection string is pasted into an XML attribute unescaped, so the file is only
			// well-formed while PGPORT and PGUSER hold no quote, ampersand or angle bracket.
			// ECM_MAIN_RP has only a path. TESTDB carries the database name, connection kind,
			// database kind and connection string.
			File.WriteAllText(DictionaryPath, "<dataModuleDictionary>\n"
				+ "  <dataModule name=\"ECM_MAIN_RP\" path=\"/srv/ecm\" />\n"
				+ "  <dataModule name=\"TESTDB\" databaseName=\"test_live\" connectionKind=\"OleDb\" databaseKind=\"PostgreSQL\" connectionString=\"" + ConnectionString + "\" />\n"
				+ "</dataModuleDictionary>\n");
		}
	}

	/// <summary>
	/// xUnit builds one fixture for the whole class, so the schema is created once and rows written
	/// by one test stay visible to the others.
	/// </summary>
	public class DatabaseTests : IClassFixture<PostgreSqlFixture>
	{
		private readonly PostgreSqlFixture myFixture;

		public DatabaseTests(PostgreSqlFixture aFixture) { myFixture = aFixture; }

		/// <summary>
		/// Wraps text as a literal expression; it is used both for field values and for raw SQL
		/// conditions.
		/// </summary>
		private static DataExpression L(string aLiteral) { return new DataExpression { Literal = aLiteral }; }

		/// <summary>
		/// A null value leaves Value null, as select-list fields need. The String type is written
		/// quoted with doubled apostrophes and Integer unquoted, e.g. ('o''k',7).
		/// </summary>
		private static DbField F(string aTable, string aName, string aValue = null, DbField.DbFieldValueTypeKind aType = DbField.DbFieldValueTypeKind.String)
		{
			return new DbField { DataTable = aTable, Name = aName, Value = aValue == null ? null : L(aValue), ValueType = aType };
		}

		/// <summary>
		/// The dictionary is loaded fresh each time. The module is asked for in lower case, which
		/// the other assertions show is matched case-insensitively. The log text becomes the
		/// failure message, and the caller must Close the returned manager.
		/// </summary>
		private DynamicDbConnectionManager OpenTestDb()
		{
			TaskLog lLog = new TaskLog();
			DynamicDbConnectionManager lManager = new DynamicDbConnectionManager(null, DataModuleDictionary.Load(myFixture.DictionaryPath, lLog));
			lLog.AddTaskResults(lManager.OpenDataModule("testdb", BasicConnectionKind.OleDb));
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			return lManager;
		}

		/// <summary>
		/// ID is left out, so the serial column numbers each new row.
		/// </summary>
		private static DbDataQueryAdvanced Insert(string aKind, int aQty)
		{
			DbDataQueryAdvanced lInsert = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Insert, "TESTDB", "ITEMS");
			lInsert.Fields.Add(F("ITEMS", "KIND", aKind));
			lInsert.Fields.Add(F("ITEMS", "QTY", aQty.ToString(), DbField.DbFieldValueTypeKind.Integer));
			return lInsert;
		}

		[Fact]
		public void DataModule_OpensFromItsDictionaryEntry_AndRunsQueries()
		{
			DataModuleDictionary lDictionary = DataModuleDictionary.Load(myFixture.DictionaryPath, new TaskLog());
			// The stored path comes back with a trailing backslash. A module that is not listed
			// yields the "none" path rather than null.
			Assert.Equal("/srv/ecm\\", lDictionary.GetInstancePath("ecm_main_rp"));
			Assert.Equal(DataModuleDictionary.GetNoneInstancePath(), lDictionary.GetInstancePath("ptf_main_rp"));
			Assert.Equal(DatabaseKind.PostgreSQL, lDictionary.GetDatabaseKind("TestDb"));
			// Names are keyed by the upper-case module name and hold the entry's databaseName.
			Assert.Equal("test_live", lDictionary.GetDatabaseNamesInHashTable()["TESTDB"]);
			// The entry declares OleDb only, so asking for SqlClient gives no connection.
			Assert.Null(lDictionary.GetInstanceConnection("testdb", BasicConnectionKind.SqlClient));

			DynamicDbConnectionManager lManager = OpenTestDb();
			Assert.True(lManager.IsConnected());

			// The apostrophe checks quoting. The LINENUMBER detail carries the affected row count
			// as text.
			TaskLog lLog = lManager.ExecuteDbDataNonQuery(Insert("o'k", 7));
			Assert.Equal("1", lLog.Task.Detail.GetAttributeStringValue("LINENUMBER"));
			long lId = 0;
			// Reads the ID generated by the insert just above on the same connection, so it must
			// follow that insert.
			Assert.False(lManager.GetIdentity(ref lId).HasTaskErrorsOrExceptions());

			DbDataQuerySimple lSelect = new DbDataQuerySimple { Type = DbDataQuery.DbDataQueryType.Select, DataModule = "TESTDB", DataTable = "ITEMS" };
			lSelect.Fields.Add(F("ITEMS", "KIND"));
			lSelect.IdFields.Add(F("ITEMS", "ID", lId.ToString(), DbField.DbFieldValueTypeKind.Integer));
			// The same select is read three ways: reader, DataSet and DataTable. The reader is
			// closed before the next query runs on the connection.
			OleDbDataReader lReader = null;
			Assert.False(lManager.ExecuteDbDataQuery(lSelect, ref lReader).HasTaskErrorsOrExceptions());
			Assert.True(lReader.Read());
			Assert.Equal("o'k", lReader["KIND"]);
			lReader.Close();

			DataSet lDataSet = null;
			Assert.False(lManager.ExecuteDbDataQuery(lSelect, ref lDataSet).HasTaskErrorsOrExceptions());
			// The filled DataSet names its result table "TABLE".
			Assert.Equal("o'k", lDataSet.Tables["TABLE"].Rows[0]["KIND"]);
			DataTable lTable = new DataTable();
			Assert.False(lManager.UpdateDataTable(lSelect, lTable).HasTaskErrorsOrExceptions());
			Assert.Single(lTable.Rows);
			// The meta helpers restrict by catalog, owner and table, in the schema rowsets' order.
			DatabaseConnectionManager_OleDb lOleDb = (DatabaseConnectionManager_OleDb)lManager.CurrentConnectionManager;
			// Columns come back in creation order.
			Assert.Equal(new[] { "ID", "KIND", "QTY" }, lOleDb.GetTableColumns("postgres", "TESTDB", "ITEMS"));
			Assert.Equal(new[] { "ITEMS", "KINDS" }, lOleDb.GetTables("postgres", "TESTDB").OrderBy(t => t));
			Assert.Equal("ID", lOleDb.GetPrimaryKeysTable("postgres", "TESTDB", "ITEMS").Rows.Cast<DataRow>().Single()["COLUMN_NAME"]);
			lManager.Close();
			Assert.False(lManager.IsConnected());

			// An unknown module leaves no manager: the error is logged and later calls do nothing.
			Assert.True(lManager.OpenDataModule("nowhere", BasicConnectionKind.OleDb).HasTaskErrorsOrExceptions());
			Assert.Null(lManager.CurrentConnectionManager);
		}

		[Fact]
		public void GuessDatabaseKind_FromConnectionString()
		{
			// The kind is read from the provider name, case-insensitively as "provider=msdaora"
			// shows. A string with no provider gives None.
			Assert.Equal(DatabaseKind.MSSqlServer, DatabaseConnectionManager.GuessDatabaseKindFromConnectionString("Provider=SQLOLEDB;Data Source=x"));
			Assert.Equal(DatabaseKind.PostgreSQL, DatabaseConnectionManager.GuessDatabaseKindFromConnectionString(myFixture.ConnectionString));
			Assert.Equal(DatabaseKind.Oracle, DatabaseConnectionManager.GuessDatabaseKindFromConnectionString("provider=msdaora"));
			Assert.Equal(DatabaseKind.None, DatabaseConnectionManager.GuessDatabaseKindFromConnectionString("Server=x"));
			// The guessed kind gives the manager its query builder.
			DatabaseConnectionManager lManager = DatabaseConnectionManager.Create(BasicConnectionKind.OleDb, myFixture.ConnectionString, DatabaseConnectionManager.GuessDatabaseKindFromConnectionString(myFixture.ConnectionString));
			// global:: is needed because the enclosing namespace Tests.cor_bizLibDatabase_blb
			// would otherwise shadow cor_bizLibDatabase_blb.
			Assert.IsType<global::cor_bizLibDatabase_blb.connectionKinds.postgreSql.DbQueryBuilder_PostgreSql>(lManager.DbQueryBuilder);
		}

		/// <summary>
		/// Traced on the PostgreSQL data: the rows left are a(1), a(2), b(5), c(1). All pass QTY
		/// &gt; 0, and the groups sum to a=3, b=5, c=1. HAVING drops c, descending order puts b
		/// before a, and Top 1 keeps b:Bean.
		/// </summary>
		private static DbDataQueryAdvanced SelectItemsByKind()
		{
			DbDataQueryAdvanced lSelect = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Select, "TESTDB", "ITEMS") { Top = 1 };
			lSelect.Fields.Add(new DbField { DataTable = "ITEMS", Name = "KIND" });
			// LABEL is read through alias K, which the inner join below declares.
			lSelect.Fields.Add(new DbField { DataTableAlias = "K", Name = "LABEL", Alias = "LABEL" });
			lSelect.FromClause.Add(new DbDataQueryFromStatement { JointureStatements = {
				new DbDataQueryJointureStatement { Type = DbDataQueryJointureType.None, DataTable = "ITEMS" },
				new DbDataQueryJointureStatement { Type = DbDataQueryJointureType.Inner, DataTable = "KINDS", DataTableAlias = "K", Condition = L("\"K\".\"NAME\" = \"ITEMS\".\"KIND\"") } } });
			lSelect.WhereClause = L("\"ITEMS\".\"QTY\" > 0");
			// LABEL has no table here, so the MS SQL text groups by a bare [LABEL].
			lSelect.GroupByClause = new DbDataQueryGroupByStatement { Fields = new List<DbField> { new DbField { DataTable = "ITEMS", Name = "KIND" }, new DbField { Name = "LABEL", Alias = "LABEL" } } };
			lSelect.HavingClause = new DbDataQueryHavingStatement { DataExpression = L("SUM(\"ITEMS\".\"QTY\") > 1") };
			lSelect.OrderByStatements.Add(new DbDataQueryOrderByStatement { Field = new DbField { DataTable = "ITEMS", Name = "KIND" }, Sorting = DataSortingOrder.Descending });
			return lSelect;
		}

		[Fact]
		public void PostgreSqlBuilder_QueriesRunOnPostgreSql()
		{
			DynamicDbConnectionManager lManager = OpenTestDb();
			// A delete with no WHERE clears ITEMS, including rows left by the other test on the
			// shared fixture.
			Assert.False(lManager.ExecuteDbDataNonQuery(new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Delete, "TESTDB", "ITEMS")).HasTaskErrorsOrExceptions());
			foreach (var lRow in new[] { Tuple.Create("a", 1), Tuple.Create("a", 2), Tuple.Create("b", 5), Tuple.Create("c", 1), Tuple.Create("c", 9) })
				Assert.False(lManager.ExecuteDbDataNonQuery(Insert(lRow.Item1, lRow.Item2)).HasTaskErrorsOrExceptions());

			// Only the c/9 row matches. It becomes 0 and is removed by the next delete, so each
			// reports one row.
			DbDataQueryAdvanced lUpdate = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Update, "TESTDB", "ITEMS") { WhereClause = L("\"QTY\" = 9") };
			lUpdate.Fields.Add(F("ITEMS", "QTY", "0", DbField.DbFieldValueTypeKind.Integer));
			Assert.Equal("1", lManager.ExecuteDbDataNonQuery(lUpdate).Task.Detail.GetAttributeStringValue("LINENUMBER"));
			DbDataQueryAdvanced lDelete = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Delete, "TESTDB", "ITEMS") { WhereClause = L("\"QTY\" = 0") };
			Assert.Equal("1", lManager.ExecuteDbDataNonQuery(lDelete).Task.Detail.GetAttributeStringValue("LINENUMBER"));
			// The simple writes name the table in its module's schema too.
			DbDataQuerySimple lSimple = new DbDataQuerySimple(DbDataQuery.DbDataQueryType.Insert, "TESTDB", "ITEMS");
			lSimple.Fields.Add(F("ITEMS", "KIND", "d"));
			// One query object is reused with only Type changed. The insert adds a single d row,
			// the update finds it by KIND = d, and the delete removes it, so ITEMS ends as it
			// began.
			lSimple.IdFields.Add(F("ITEMS", "KIND", "d"));
			foreach (DbDataQuery.DbDataQueryType lType in new[] { DbDataQuery.DbDataQueryType.Insert, DbDataQuery.DbDataQueryType.Update, DbDataQuery.DbDataQueryType.Delete })
			{
				lSimple.Type = lType;
				Assert.Equal("1", lManager.ExecuteDbDataNonQuery(lSimple).Task.Detail.GetAttributeStringValue("LINENUMBER"));
			}

			// Joined, filtered, grouped, having, ordered and limited: c (1) fails HAVING, b comes before a.
			DataSet lDataSet = null;
			TaskLog lLog = lManager.ExecuteDbDataQuery(SelectItemsByKind(), ref lDataSet);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			Assert.Equal(new[] { "b:Bean" }, lDataSet.Tables["TABLE"].Rows.Cast<DataRow>().Select(x => x["KIND"] + ":" + x["LABEL"]));

			DbDataQueryAdvanced lKinds = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Select, "TESTDB", "KINDS");
			lKinds.Fields.Add(new DbField { DataTable = "KINDS", Name = "NAME" });
			lKinds.FromClause.Add(new DbDataQueryFromStatement { JointureStatements = { new DbDataQueryJointureStatement { Type = DbDataQueryJointureType.None, DataTable = "KINDS" } } });
			DbDataQueryAdvanced lUnion = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Select, "TESTDB", "ITEMS");
			lUnion.Fields.Add(new DbField { DataTable = "ITEMS", Name = "KIND" });
			// ITEMS kinds a, b, c and KINDS names a, b, c overlap fully, and UNION removes the
			// duplicates, leaving 3 rows.
			lUnion.FromClause.Add(new DbDataQueryFromStatement { JointureStatements = { new DbDataQueryJointureStatement { Type = DbDataQueryJointureType.None, DataTable = "ITEMS" } }, UnionStatement = new DbDataQueryUnionStatement { Type = DbDataQueryUnionType.Union, DataQuery = lKinds } });
			DataTable lTable = new DataTable();
			Assert.False(lManager.UpdateDataTable(lUnion, lTable).HasTaskErrorsOrExceptions());
			Assert.Equal(3, lTable.Rows.Count);
			lManager.Close();
		}

		[Fact]
		public void MSSqlServerBuilder_BuildsTheSqlText()
		{
			// With no interpreter and no connection, the builder produces text only. The expected
			// strings keep its exact spacing, including "DESC" joined to the field.
			DbQueryBuilder lBuilder = DbQueryBuilder.Create(DatabaseKind.MSSqlServer, null);
			string lSql;
			lBuilder.BuildQuery(SelectItemsByKind(), null, out lSql);
			Assert.Equal("SELECT  TOP 1 [ITEMS].[KIND],[K].[LABEL] AS [LABEL] FROM [ITEMS]  INNER JOIN [KINDS]  AS [K] ON \"K\".\"NAME\" = \"ITEMS\".\"KIND\" WHERE \"ITEMS\".\"QTY\" > 0 GROUP BY [ITEMS].[KIND], [LABEL] HAVING SUM(\"ITEMS\".\"QTY\") > 1 ORDER BY [ITEMS].[KIND]DESC", lSql);
			lBuilder.BuildQuery(Insert("o'k", 7), null, out lSql);
			// Simple table names gain the module name and dbo, even with no FROM clause given.
			Assert.Equal("INSERT INTO [TESTDB].dbo.[ITEMS] ([KIND],[QTY]) VALUES ('o''k',7)", lSql);
		}

		[Fact]
		public void ScriptWords_ThroughTheInterpreter_AndTheBuilder()
		{
			// the library "database" as the application loads it from its lib folder
			RuntimeBusinessUniverse lUniverse = new RuntimeBusinessUniverse();
			// Loads the database library from lib/database under the test output folder.
			lUniverse.AddLibrary(RuntimeBusinessUniverse.CreateBusinessLibrary(AppDomain.CurrentDomain, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", "database")));
			DataContext lDataContext = new DataContext();
			// The assertion below shows that constructing it registers it in the given context
			// under its DataContextName.
			DataContext_database lDatabaseContext = new DataContext_database(lDataContext);
			Assert.Same(lDatabaseContext, lDataContext.GetBusinessDataContext(DataContext_database.DataContextName));
			// The DatabaseNames element lets %SqlDatabase("testdb") resolve to test_live, as the
			// expected result shows.
			lDataContext.AddSystemElement("DatabaseNames", DataModuleDictionary.Load(myFixture.DictionaryPath, new TaskLog()).GetDatabaseNamesInHashTable());
			ScriptInterpreter lInterpreter = new ScriptInterpreter(lUniverse, lDataContext);

			string lResult;
			// DATABASE_KIND selects MS SQL Server bracket quoting for the Sql words.
			Hashtable lVariables = new Hashtable { { "DATABASE_KIND", DatabaseKind.MSSqlServer } };
			TaskLog lLog = lInterpreter.Interpret("#SqlAnd(#SqlEqual(%SqlDatabase(\"testdb\")->%SqlTable(\"ITEMS\")->%SqlField(\"KIND\"), #SqlText(\"o'k\")), #SqlNot(#SqlEqual(%SqlTable(\"ITEMS\")->%SqlField(\"QTY\"), %NULL())))", out lResult, lVariables);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			Assert.Equal("(([test_live].dbo.[ITEMS].[KIND]='o''k') AND NOT (([ITEMS].[QTY]=NULL)))", lResult);
			// the dictionary's parameter numbers hold: a word given too few parameters is kept as written
			Assert.True(lInterpreter.Interpret("#SqlEqual(1)", out lResult, lVariables).HasTaskErrors());
			// With no DATABASE_KIND variable, the word has no database kind and yields the
			// placeholder checked below.
			lInterpreter.Interpret("#SqlNull()", out lResult, new Hashtable());
			Assert.Equal("<DatabaseProvider_Missing>", lResult);

			// The builder hands its database kind on to the words of a WHERE script.
			DbDataQueryAdvanced lDelete = new DbDataQueryAdvanced(DbDataQuery.DbDataQueryType.Delete, "TESTDB", "ITEMS") { WhereClause = new DataExpression { Script = "#SqlEqual(%SqlField(\"QTY\"), 3)" } };
			// No variables are passed here. The builder supplies its own kind, so the script still
			// produces bracketed names.
			DbQueryBuilder.Create(DatabaseKind.MSSqlServer, lInterpreter).BuildQuery(lDelete, null, out lResult);
			Assert.Equal("DELETE FROM [TESTDB].dbo.[ITEMS] WHERE ([QTY]=3)", lResult);
			// a workflow name with quotes stays one text value
			DbQueryBuilder.Create(DatabaseKind.MSSqlServer, lInterpreter).BuildQuery(DataQueryDefinition_ecm_standard.GetDbDataQuery_SelectDesignWorkflowWithName("say \"hi\"", 1), null, out lResult);
			Assert.EndsWith("='say \"hi\"')", lResult);
		}
	}
}
