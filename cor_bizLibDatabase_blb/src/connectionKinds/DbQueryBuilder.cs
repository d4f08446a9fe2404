/*
 * Turns query descriptions into SQL text for one database kind. The static Create factory picks
 * the MSSqlServer or PostgreSQL subclass. The public BuildQuery overloads store the builder's kind
 * under DATABASE_KIND in the interpretation variables, call the matching virtual Build and collect
 * its results in a TaskLog. The GetDbDataQuery_ helpers return DbDataQueryAdvanced descriptions
 * whose fields, join conditions and filters are script text that a Build step interprets later, so
 * they produce no SQL themselves.
 */
namespace cor_bizLibDatabase_blb.connectionKinds
{
	using raldelio.data;
	using raldelio.data.database;
	using raldelio.data.database.query;
	using raldelio.system.script;
	using raldelio.system.tracking;
	using cor_bizLibDatabase_blb.classes;
	using cor_bizLibDatabase_blb.classes.instances;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Base builder whose Build methods return an empty query and an empty log; SQL is produced
	/// only by the subclasses that Create instantiates and that override Build.
	/// </summary>
	public class DbQueryBuilder
	{
		/// <summary>
		/// Set only by the constructor and handed to scripts as DATABASE_KIND, both in BuildQuery
		/// and in GetDbDataQuery_SelectWithSameAttribute.
		/// </summary>
		private DatabaseKind _databaseKind;

		public ScriptInterpreter ScriptInterpreter { get; set; }
		/// <summary>
		/// Optional; when null, GetDatabaseName returns the data module name unchanged.
		/// </summary>
		public DataModuleDictionary DataModuleDictionary { get; set; }

		public DbQueryBuilder(DatabaseKind aDatabaseKind, ScriptInterpreter aScriptInterpreter, DataModuleDictionary aDataModuleDictionary = null)
		{
			_databaseKind = aDatabaseKind;
			this.ScriptInterpreter = aScriptInterpreter;
			this.DataModuleDictionary = aDataModuleDictionary;
		}

		/// <summary>
		/// Any DatabaseKind other than MSSqlServer or PostgreSQL leaves lResult null, so callers
		/// receive null rather than an exception and must check it.
		/// </summary>
		public static DbQueryBuilder Create(DatabaseKind aDatabaseKind, ScriptInterpreter aScriptInterpreter, DataModuleDictionary aDataModuleDictionary = null)
		{
			DbQueryBuilder lResult = null;

			switch(aDatabaseKind)
			{
				// MSSqlServer
				case DatabaseKind.MSSqlServer:
				{
					lResult = new cor_bizLibDatabase_blb.connectionKinds.msSqlServer.DbQueryBuilder_MSSqlServer(aScriptInterpreter, aDataModuleDictionary);
					break;
				}

				// PostgreSql
				case DatabaseKind.PostgreSQL:
				{
					lResult = new cor_bizLibDatabase_blb.connectionKinds.postgreSql.DbQueryBuilder_PostgreSql(aScriptInterpreter, aDataModuleDictionary);
					break;
				}
			}

			return lResult;
		}

		/// <summary>
		/// Maps a data module name to a physical database name for subclasses, e.g. with no
		/// dictionary the module name itself is used as the database name.
		/// </summary>
		protected string GetDatabaseName(string aDataModuleName)
		{
			if (this.DataModuleDictionary == null)
				return aDataModuleName;
			else
				return this.DataModuleDictionary.GetDatabaseName(aDataModuleName);
		}

		/// <summary>
		/// The query is set to the empty string first so the out value is defined on every return
		/// path, including the null-query and exception paths.
		/// </summary>
		public TaskLog BuildQuery(DbDataQuerySimple aDbDataQuery, Hashtable someInterpretationVariables, out string aQuery)
		{
			aQuery = "";

			TaskLog lLog = new TaskLog();

			if (aDbDataQuery == null)
			{
				lLog.AddTaskError("[QUERYBUILDER_SIMPLEQUERY_DATAQUERYMISSING] Build simple query not possible because data query to interprete was missing.", TaskResult.TaskResultCriticality.High, "", "Could not build query '(Undefinied)' because its data module was missing.");
				return lLog;
			}

			try
			{
				// A null table is replaced by a local one, so the caller sees no variables in that
				// case; otherwise the caller's own Hashtable is modified.
				if (someInterpretationVariables == null)
					someInterpretationVariables = new Hashtable();

				// Overwrites any caller-supplied DATABASE_KIND so the scripts interpreted by Build
				// always see this builder's kind.
				if (someInterpretationVariables.Contains("DATABASE_KIND"))
					someInterpretationVariables["DATABASE_KIND"] = _databaseKind;
				else
					someInterpretationVariables.Add("DATABASE_KIND", _databaseKind);

				// Build's results are merged into this log, so warnings and errors from the
				// subclass reach the caller together with any error added here.
				lLog.AddTaskResults(this.Build(aDbDataQuery, someInterpretationVariables, out aQuery));
			}
			catch(Exception ex)
			{
				// Because aQuery is an out parameter, anything Build assigned before throwing is
				// visible here and is quoted in the error details.
				lLog.AddTaskError("Error trying to build query '" + (aDbDataQuery.Name == null ? "(Undefinied)" : aDbDataQuery.Name) + "'.", TaskResult.TaskResultCriticality.High, "", ex.ToString() + ". Built query is : '" + aQuery + "'.");
			}

			return lLog;
		}

		/// <summary>
		/// Overridden by each database-specific builder; the base version yields an empty query
		/// with no log entries.
		/// </summary>
		protected virtual TaskLog Build(DbDataQuerySimple aDbDataQuery, Hashtable someInterpretationVariables, out string aQuery)
		{
			aQuery = "";

			return new TaskLog();
		}

		/// <summary>
		/// Same sequence as the simple overload: empty query, null check, DATABASE_KIND injection,
		/// then the advanced Build override.
		/// </summary>
		public TaskLog BuildQuery(DbDataQueryAdvanced aDbDataQuery, Hashtable someInterpretationVariables, out string aQuery)
		{
			aQuery = "";

			TaskLog lLog = new TaskLog();

			if (aDbDataQuery == null)
			{
				lLog.AddTaskError("[QUERYBUILDER_SIMPLEQUERY_DATAQUERYMISSING] Build simple query not possible because data query to interprete was missing.", TaskResult.TaskResultCriticality.High, "", "Could not build query '(Undefinied)' because its data module was missing.");
				return lLog;
			}

			try
			{
				if (someInterpretationVariables == null)
					someInterpretationVariables = new Hashtable();

				if (someInterpretationVariables.Contains("DATABASE_KIND"))
					someInterpretationVariables["DATABASE_KIND"] = _databaseKind;
				else
					someInterpretationVariables.Add("DATABASE_KIND", _databaseKind);

				lLog.AddTaskResults(this.Build(aDbDataQuery, someInterpretationVariables, out aQuery));
			}
			catch (Exception ex)
			{
				lLog.AddTaskError("Error trying to build query '" + (aDbDataQuery.Name == null ? "(Undefinied)" : aDbDataQuery.Name) + "'.", TaskResult.TaskResultCriticality.High, "", ex.ToString() + ". Built query is : '" + aQuery + "'.");
			}

			return lLog;
		}

		protected virtual TaskLog Build(DbDataQueryAdvanced aDbDataQuery, Hashtable someInterpretationVariables, out string aQuery)
		{
			aQuery = "";

			return new TaskLog();
		}

		/// <summary>
		/// Describes a five-column select over one table for tree nodes. ID is the level id plus an
		/// underscore joined to the row id as text, e.g. level "DEP" and id 12 give "DEP_12".
		/// PARENT_ID is SQL NULL when aParentLevelId is null. NAME and DESC use the given title or
		/// description as a constant text when not null, otherwise the named column. KIND is the
		/// constant aName. All arguments are inserted into the script text as they are.
		/// </summary>
		public DbDataQueryAdvanced GetDbDataQuery_SelectTreeviewNodes(string aLevelId, string aDataTable, string aDataIdField, string aParentLevelId, string aDataParentIdField, string aName, string aTitle, string aDataNameField, string aDescription, string aDataDescriptionField)
		{
			return new DbDataQueryAdvanced()
			{
				Type = DbDataQuery.DbDataQueryType.Select,
				Fields =
				{
					new DbField()
					{
						Alias="ID", Value=new DataExpression()
						{ 
							Script="#SQLCONCATENATE( #SQLTEXT(\"" + aLevelId + "_\"),#SQlCONVERTTOTEXT(%SQLTABLE(\"" + aDataTable + "\")->%SQLFIELD(\"" + aDataIdField + "\") ) )"
						}
					},
					new DbField()
					{
						Alias="PARENT_ID", Value=new DataExpression()
						{ 
							Script = (aParentLevelId == null ? "#SQLNULL()" : "#SQLCONCATENATE( #SQLTEXT(\"" + aParentLevelId + "_\"),#SQlCONVERTTOTEXT(%SQLTABLE(\"" + aDataTable + "\")->%SQLFIELD(\"" + aDataParentIdField + "\") ) )")
						}
					},
					new DbField()
					{
						Alias="NAME", Value=new DataExpression()
						{ 
							Script = (aTitle == null ? "%SQLTABLE(\"" + aDataTable + "\")->%SQLFIELD(\"" + aDataNameField + "\")" : "#SQLTEXT(\"" + aTitle + "\")")
						}
					},
					new DbField()
					{
						Alias="DESC", Value=new DataExpression()
						{ 
							Script = (aDescription == null ? "%SQLTABLE(\"" + aDataTable + "\")->%SQLFIELD(\"" + aDataDescriptionField + "\")" : "#SQLTEXT(\"" + aDescription + "\")") 
						}
					},
					new DbField() { Alias="KIND", Value=new DataExpression() { Script="#SQLTEXT(\"" + aName + "\")" } }
				},
				FromClause =
				{
					new DbDataQueryFromStatement()
					{
						JointureStatements =
						{
							new DbDataQueryJointureStatement()
							{
								// A single jointure of type None makes the data table the only
								// source of the FROM clause.
								Type = DbDataQueryJointureType.None,
								DataTable = aDataTable
							}
						}
					}
				}
			};
		}

		/// <summary>
		/// Selects every column of the group table plus a label looked up through two left joins
		/// into ENT_MASTERDATA_DB, restricted to the UICULTURE equal to aGlobalLanguageCode. Rows
		/// without a code or a label in that language are still returned because both joins are
		/// left joins.
		/// </summary>
		public DbDataQueryAdvanced GetDbDataQuery_SelectObjectGroupsOrderByTree(string aDataModule, string aDataTable, string aGlobalLanguageCode)
		{
			return new DbDataQueryAdvanced()
			{
				Type = DbDataQuery.DbDataQueryType.Select,
				DataModule = aDataModule,
				DataTable = aDataTable,
				Fields = {
					new DbField() { DataModule=aDataModule, DataTable=aDataTable, IsAll = true },
					new DbField() { DataTable = "TITLE_TYPEDGLOBALLABEL", Name = "VALUE", Alias = "TITLE_LABEL" },
					new DbField() { DataTable = "TITLE_TYPEDGLOBALLABEL", Name = "VALUE", Alias = "DESCRIPTION_LABEL" }
				},

				FromClause =
				{
					new DbDataQueryFromStatement()
					{
						JointureStatements =
						{
							new DbDataQueryJointureStatement()
							{
								// The base table comes first with type None; the following
								// left-join conditions refer to it by module and table, and to
								// each other by their aliases.
								Type = DbDataQueryJointureType.None,
								DataModule = aDataModule,
								DataTable = aDataTable
							},
							new DbDataQueryJointureStatement()
							{
								Type = DbDataQueryJointureType.Left,
								DataModule = "ENT_MASTERDATA_DB",
								DataTable = "TYPEDGLOBALCODE",
								DataTableAlias = "TITLE_TYPEDGLOBALCODE",
								Condition = new DataExpression() { Script = "#SqlEqual( %SqlTable(\"TITLE_TYPEDGLOBALCODE\")->%SqlField(\"ID\"), %SqlDatabase(\"" + aDataModule + "\")->%SqlTable(\"" + aDataTable + "\")->%SqlField(\"TITLE_TYPEDGLOBALCODE_ID\") )" }
							},
							new DbDataQueryJointureStatement()
							{
								Type = DbDataQueryJointureType.Left,
								DataModule = "ENT_MASTERDATA_DB",
								DataTable = "TYPEDGLOBALLABEL",
								DataTableAlias = "TITLE_TYPEDGLOBALLABEL",
								Condition = new DataExpression() { Script = "#SqlAnd(#SqlEqual( %SqlTable(\"TITLE_TYPEDGLOBALLABEL\")->%SqlField(\"TYPEDGLOBALCODE_ID\"), %SqlTable(\"TITLE_TYPEDGLOBALCODE\")->%SqlField(\"ID\") ),#SqlEqual( %SqlTable(\"TITLE_TYPEDGLOBALLABEL\")->%SqlField(\"UICULTURE\"), #SqlText(\"" + aGlobalLanguageCode + "\") ))" }
							}
						}
					}
				},
				OrderByStatements = new List<DbDataQueryOrderByStatement>()
				{
					new DbDataQueryOrderByStatement() { Field=new DbField() { DataTable=aDataTable , Name="DEPTH" }, Sorting=DataSortingOrder.Ascending },
					new DbDataQueryOrderByStatement() { Field=new DbField() { DataTable=aDataTable , Name="PARENT_ID" }, Sorting=DataSortingOrder.Ascending },
					new DbDataQueryOrderByStatement() { Field=new DbField() { DataTable=aDataTable , Name="RANK" }, Sorting=DataSortingOrder.Ascending },
					new DbDataQueryOrderByStatement() { Field=new DbField() { DataTable="TITLE_TYPEDGLOBALLABEL" , Name="VALUE" }, Sorting=DataSortingOrder.Ascending }
				}
			};
		}

		/// <summary>
		/// Builds a select of rows in the same table whose checked Fields equal the given values
		/// but whose IdFields differ, i.e. other rows that would clash with the record. Example:
		/// Fields CODE = "A" and IdFields ID with a literal value of 5 give #SqlAnd(#SqlEqual CODE
		/// against #SqlText("A"), #SqlNot(#SqlEqual ID against 5)).
		/// </summary>
		public DbDataQueryAdvanced GetDbDataQuery_SelectWithSameAttribute(DbDataQuerySimple aDbDataQuery_CheckUnicity)
		{
			Hashtable lCbLists = new Hashtable();
			// GetValue receives the database kind under the same DATABASE_KIND key that BuildQuery
			// sets.
			lCbLists.Add("DATABASE_KIND", _databaseKind);

			string lWhereClause = "";
			// With no Fields and no IdFields the where clause stays empty, so the select has no
			// filter.
			if (aDbDataQuery_CheckUnicity.Fields.Count + aDbDataQuery_CheckUnicity.IdFields.Count > 0)
			{
				// Only two or more conditions need #SqlAnd; a single condition is just wrapped in
				// parentheses, and both openings are closed by the same final parenthesis.
				if (aDbDataQuery_CheckUnicity.Fields.Count + aDbDataQuery_CheckUnicity.IdFields.Count > 1)
					lWhereClause = "#SqlAnd(\n";	//#SqlAnd(,)
				else
					lWhereClause = "(\n";		// (,)

				// The counter runs across both loops, so the first IdField still gets a leading
				// comma when any Field came before it.
				int lIdxField = 0;
				foreach (DbField lField in aDbDataQuery_CheckUnicity.Fields)
				{
					lWhereClause += "\t";
					if (lIdxField > 0)
						lWhereClause += ",";

					// Values of VariableText or VariablePrimaryKey fields are inserted between
					// plain quotes instead of #SqlText; all other values are wrapped in #SqlText.
					if ((lField.ValueType == DbField.DbFieldValueTypeKind.VariableText) || (lField.ValueType == DbField.DbFieldValueTypeKind.VariablePrimaryKey))
						lWhereClause += "\t#SqlEqual(%SqlField(\"" + lField.Name + "\"),\"" + lField.Value.GetValue(DataExpressionKind.Literal, lCbLists) + "\" )";
					else
						lWhereClause += "\t#SqlEqual(%SqlField(\"" + lField.Name + "\"),#SqlText(\"" + lField.Value.GetValue(DataExpressionKind.Literal, lCbLists) + "\") )";

					lIdxField++;
				}

				foreach (DbField lIdField in aDbDataQuery_CheckUnicity.IdFields)
				{
					lWhereClause += "\t\t";
					if (lIdxField > 0)
						lWhereClause += ",";

					// For these kinds the id value is inserted bare, without quotes or #SqlText;
					// other kinds use #SqlText like the field loop.
					if ((lIdField.ValueType == DbField.DbFieldValueTypeKind.VariableText) || (lIdField.ValueType == DbField.DbFieldValueTypeKind.VariablePrimaryKey))
						lWhereClause += "\t#SqlNot(#SqlEqual(%SqlField(\"" + lIdField.Name + "\")," + lIdField.Value.GetValue(DataExpressionKind.Literal, lCbLists) + " ))";
					else
						lWhereClause += "    #SqlNot(#SqlEqual(%SqlField(\"" + lIdField.Name + "\"),#SqlText(\"" + lIdField.Value.GetValue(DataExpressionKind.Literal, lCbLists) + "\") ))";

					lIdxField++;
				}

				lWhereClause += ")";	// )
			}

			// The result reads the module and table of the checked query, with a single-table FROM
			// clause and the script built above as its filter.
			DbDataQueryAdvanced lResult = new DbDataQueryAdvanced()
			{
				DataModule = aDbDataQuery_CheckUnicity.DataModule,
				DataTable = aDbDataQuery_CheckUnicity.DataTable,
				Type = DbDataQuery.DbDataQueryType.Select,
				FromClause =
				{
					new DbDataQueryFromStatement()
					{
						JointureStatements =
						{
							new DbDataQueryJointureStatement()
							{
								Type = DbDataQueryJointureType.None,
								DataTable = aDbDataQuery_CheckUnicity.DataTable
							}
						}
					}
				},
				WhereClause = new DataExpression() {  Script = lWhereClause }
			};

			// Only the checked Fields form the select list; the IdFields appear only in the where
			// clause.
			foreach (DbField lField in aDbDataQuery_CheckUnicity.Fields)
				lResult.Fields.Add(lField.Clone());

			return lResult;
		}
	}
}
