/*
 * Turns a query description into SQL Server T-SQL text, with one Build override for simple queries
 * and one for advanced ones. In the simple builder, id fields become equality terms joined by AND.
 * In the advanced builder, WHERE, GROUP BY and HAVING come from expressions. Both build the out
 * string by concatenation: identifiers go in square brackets, names in most positions are
 * upper-cased, and a field, join or target from another data module gets a "[DATABASE].dbo."
 * prefix. Value, join-condition and clause expressions are evaluated to literal text through the
 * script interpreter, and their messages plus those of nested union queries collect in the
 * returned TaskLog.
 */
using raldelio.data;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_bizLibDatabase_blb.classes.instances;
using System;
using System.Collections;

namespace cor_bizLibDatabase_blb.connectionKinds.msSqlServer
{
	/// <summary>
	/// SQL Server query builder. It fixes the database kind in the base constructor and supplies
	/// the two Build overrides that turn simple and advanced query objects into T-SQL strings.
	/// </summary>
	public class DbQueryBuilder_MSSqlServer : DbQueryBuilder
    {
        /// <summary>
        /// Passes DatabaseKind.MSSqlServer to the base together with the interpreter and the
        /// optional data module dictionary, so the base's GetDatabaseName and BuildQuery work
        /// against SQL Server settings.
        /// </summary>
        public DbQueryBuilder_MSSqlServer(ScriptInterpreter aScriptInterpreter, DataModuleDictionary aDataModuleDictionary = null)
			: base(DatabaseKind.MSSqlServer, aScriptInterpreter, aDataModuleDictionary)
		{
		}

		/// <summary>
		/// Builds SELECT, UPDATE, DELETE or INSERT text from a simple query, which lists fields
		/// with values and uses IdFields as the filter. The WHERE clause is an AND of
		/// "[NAME]=value" terms, and no free condition expression is read. Expression evaluation
		/// messages are gathered in the returned TaskLog rather than thrown.
		/// </summary>
		protected override TaskLog Build(
			DbDataQuerySimple aDbDataQuery,
			Hashtable someInterpretationVariables,
			out string aQuery)
		{
			// Passed by ref into every GetValue call and merged with nested union results, so one
			// log carries all messages from this build.
			TaskLog tsk = new TaskLog();

			// Starting empty means a query Type that matches no case comes back as an empty string
			// with an empty log.
			aQuery = "";
			// Shared by the field loops of the SELECT, UPDATE and INSERT cases. Each case resets
			// it to 0 before use.
			int o;

			switch(aDbDataQuery.Type)
			{
				case DbDataQuery.DbDataQueryType.Select :

					// Keywords are added with their own surrounding spaces, so doubled spaces such
					// as "SELECT  DISTINCT " are expected and harmless to SQL Server.
					aQuery = "SELECT ";

					if (aDbDataQuery.IsDistinct)
					{
						aQuery += " DISTINCT ";
					}

					// A Top of -1 (or lower) means no row limit. Any value from 0 up is written,
					// so Top 10 gives "SELECT  TOP 10 " and Top 0 gives "TOP 0".
					if (aDbDataQuery.Top > -1)
					{
						aQuery += " TOP " + aDbDataQuery.Top.ToString() + " ";
					}

					// Only used as a "not first item" flag. It grows by 2 per field, but only the
					// test against 0 matters, so the step size has no effect.
					o = 0;
					//FIELDS
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
						// A comma goes before every field except the first, which keeps the list
						// free of a leading or trailing comma.
						if (o > 0)
						{
							aQuery += ",";
						}

						// A wildcard field becomes "*", optionally prefixed. For example, module
						// "Sales" (not the query's module, database lookup "SalesDb") with alias
						// "c" gives "[SALESDB].dbo.[C].*".
						if (iDbField.IsAll)
						{
							// Only a field whose module differs from the query's own module is
							// qualified. Fields in the query's module rely on the connection's
							// current database.
							if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
							{
								string databaseName = GetDatabaseName(iDbField.DataModule);
								// When GetDatabaseName returns an empty string, the module name
								// itself is used as the database name. Either way it is
								// upper-cased.
								aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
							}

							// A table alias takes priority over the table name, so with both set
							// only the alias prefixes the wildcard.
							if ((iDbField.DataTableAlias != null) && (iDbField.DataTableAlias != ""))
							{
								aQuery += "[" + iDbField.DataTableAlias.ToUpper() + "].";
							}
							else if ((iDbField.DataTable != null) && (iDbField.DataTable != ""))
							{
								aQuery += "[" + iDbField.DataTable.ToUpper() + "].";
							}

							aQuery += "*";
						}
						else if (iDbField.Value == null)
						{
							// A column reference with no value expression. Module qualification
							// follows the same rule as the wildcard path.
							if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
							{
								string databaseName = GetDatabaseName(iDbField.DataModule);
								aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
							}

							// Unlike the wildcard path, no alias is considered here and the table
							// name is bracketed as given, without upper-casing.
							if (iDbField.DataTable != null && iDbField.DataTable != "")
							{
								aQuery += "[" + iDbField.DataTable + "].";
							}

							// A script name, or a global field, is resolved through the
							// interpreter. The resulting text, upper-cased, becomes the column
							// name.
							if (iDbField.IsNameAsScript || iDbField.IsGlobal)
							{
								string intpName = "";

								// For a global field this assigns the fixed script text to the
								// field object's Name itself, so the field keeps that Name after
								// Build returns.
								if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
								// The interpreter writes its result into intpName, which is then
								// bracketed. someInterpretationVariables is passed through so the
								// script sees the caller's variables.
								ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

								aQuery += "[" + intpName.ToUpper() + "]"; ;
							}
							else
							{
								// A plain name is upper-cased and bracketed with no further
								// processing.
								aQuery += "[" + iDbField.Name.ToUpper() + "]"; ;
							}

							// A non-empty alias adds " AS [ALIAS]" after the column, upper-cased
							// like the name.
							if ((iDbField.Alias != null)
								&& (iDbField.Alias != ""))
							{
								aQuery += " AS [" + iDbField.Alias.ToUpper() + "]";
							}

						}
						else
						{
							// A field with a value expression is output as a constant column. The
							// expression is evaluated to literal text, and any messages land in
							// tsk.
							string dtValue = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

							// Integer, Float, Bool, DateTime and Object values are inserted
							// unquoted, and a blank or whitespace-only result becomes NULL. For
							// example, "42" gives 42 and "  " gives NULL.
							if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
								|| iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
								|| iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
								|| iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
							{
								aQuery += (dtValue.Trim() == "" ? "NULL" : dtValue);
							}
							else
							{
								// Every other value type is quoted, with each single quote
								// doubled. For example, O'Brien becomes 'O''Brien'.
								aQuery += "'" + dtValue.Replace("'", "''") + "'";
							}

							if ((iDbField.Alias != null)
								&& (iDbField.Alias != ""))
							{
								aQuery += " AS [" + iDbField.Alias.ToUpper() + "]";
							}
						}

						// Counter bump for the comma test above, done once per field whatever
						// branch was taken.
						o += 2;
					}

					aQuery += " FROM ";

					//FROM CLAUSE
					if (aDbDataQuery.FromClause == null || aDbDataQuery.FromClause.Count == 0)
					{
						// With no FROM statements the query's own DataTable is used alone. It is
						// not qualified with a database and not upper-cased.
						aQuery += "[" + aDbDataQuery.DataTable + "]";
					}
					else
					{
						// First-item flag for the comma between FROM statements, stepped like o.
						int n = 0;
						// Each FROM statement is a chain of jointures, optionally followed by a
						// union sub-query. Separate statements are joined with commas.
						foreach (DbDataQueryFromStatement iDbQueryJoin in aDbDataQuery.FromClause)
						{
							if (n > 0)
							{
								aQuery += ",";
							}

                            // Each jointure writes: join keyword, optional database prefix, table,
                            // optional alias, and ON condition. A None jointure writes the bare
                            // table, so a chain such as None "Orders" then Left "Customers" alias
                            // c gives "[Orders]  LEFT JOIN [Customers]  AS [C] ON <condition>".
                            foreach (DbDataQueryJointureStatement iDbQueryJointure in iDbQueryJoin.JointureStatements)
                            {
                                switch (iDbQueryJointure.Type)
                                {
                                    case DbDataQueryJointureType.Inner: aQuery += " INNER JOIN "; break;
                                    case DbDataQueryJointureType.Left: aQuery += " LEFT JOIN "; break;
                                    case DbDataQueryJointureType.Right: aQuery += " RIGHT JOIN "; break;
                                    // None writes no keyword. Paired with the ON test below, this
                                    // lets the first table of a chain appear without a join.
                                    case DbDataQueryJointureType.None: break;
                                    // Any other jointure type is written as INNER JOIN.
                                    default: aQuery += " INNER JOIN "; break;
                                }

                                // Cross-module tables get the same "[DATABASE].dbo." prefix as
                                // fields, with the module name used when the lookup is empty.
                                if (iDbQueryJointure.DataModule != null && iDbQueryJointure.DataModule != "" && iDbQueryJointure.DataModule != aDbDataQuery.DataModule)
                                {
                                    string databaseName = GetDatabaseName(iDbQueryJointure.DataModule);
                                    aQuery += "[" + (databaseName == "" ? iDbQueryJointure.DataModule : databaseName).ToUpper() + "].dbo.";
                                }

                                // The table name is kept in its given case, while the alias is
                                // upper-cased. The trailing space keeps the next token apart.
                                aQuery += "[" + iDbQueryJointure.DataTable + "] ";

                                if ((iDbQueryJointure.DataTableAlias != null) && (iDbQueryJointure.DataTableAlias != ""))
                                {
                                    aQuery += " AS [" + iDbQueryJointure.DataTableAlias.ToUpper() + "]";
                                }

                                // Only a real join type gets an ON clause, so a None jointure
                                // never needs a Condition.
                                if (iDbQueryJointure.Type != DbDataQueryJointureType.None)
                                {
                                    aQuery += " ON ";

                                    // The join condition is evaluated to literal text and inserted
                                    // verbatim, so it must already be valid T-SQL after
                                    // interpretation.
                                    string dtCondition = iDbQueryJointure.Condition.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

                                    aQuery += dtCondition;
                                }
                            }

							// A union is appended after this statement's jointures, and only when
							// both the union statement and its nested query are present.
							if (iDbQueryJoin.UnionStatement != null
								&& iDbQueryJoin.UnionStatement.DataQuery != null)
							{
								// Only the Union type writes a keyword. Any other union type adds
								// no keyword before the parenthesised sub-query.
								switch (iDbQueryJoin.UnionStatement.Type)
								{
									case DbDataQueryUnionType.Union:
										aQuery += " UNION ";
										break;
								}

								string q = "";

								// The nested query is built through the base class's BuildQuery,
								// and its task results are merged into this build's log.
								tsk.AddTaskResults(BuildQuery(iDbQueryJoin.UnionStatement.DataQuery, someInterpretationVariables, out q));

								// The sub-query text is wrapped in parentheses so it stands as one
								// operand of the UNION.
								aQuery += "(" + q + ")";
							}

							n += 2;
						}
					}

					//WHERE
					if (aDbDataQuery.IdFields.Count > 0)
					{
						// Id fields become equality tests joined by AND. For example, two id
						// fields Id=5 and Code='A' give " WHERE [ID]=5 AND [CODE]='A'".
						aQuery += " WHERE ";
						int n = 0;
						foreach (DbField iDbField in aDbDataQuery.IdFields)
						{
							if (n > 0)
							{
								aQuery += " AND ";
							}

                            // Here any non-empty module is qualified, even one equal to the
                            // query's own module. The SELECT field list skips that case.
                            if (iDbField.DataModule != null && iDbField.DataModule != "")
                            {
                                string databaseName = GetDatabaseName(iDbField.DataModule);
                                aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
                            }

                            if (iDbField.DataTable != null && iDbField.DataTable != "")
                            {
                                // The table name is bracketed as given, without upper-casing.
                                aQuery += "[" + iDbField.DataTable + "].";
                            }

                            // Script and global names resolve the same way as in the field list,
                            // and the "=" comes straight after the closing bracket.
                            if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                            {
                                string intpName = "";

                                // As in the field list, a global field has its Name assigned on
                                // the field object itself.
                                if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                                ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                                aQuery += "[" + intpName.ToUpper() + "]="; ;
                            }
                            else
                            {
                                aQuery += "[" + iDbField.Name.ToUpper() + "]="; ;
                            }

                            // Stays null when there is no value expression, which leads to the
                            // NULL branch below.
                            string value = null;

                            if (iDbField.Value != null)
                            {
                                value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                            }

                            // A missing value, or one that evaluates to %NULL() in any letter
                            // case, is written as NULL, giving "[NAME]=NULL".
                            if (value == null || value.ToUpper() == "%NULL()")
                            {
                                aQuery += "NULL";
                            }
                            else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                // Number-like types are inserted raw, and a blank value becomes
                                // NULL. For example, Integer "7" gives [ID]=7.
                                aQuery += (value.Trim() == "" ? "NULL" : value);
                            }
                            else
                            {
                                // Text values are quoted with embedded quotes doubled, the same
                                // escaping as the field list.
                                aQuery += "'" + value.Replace("'", "''") + "'";
                            }

                            n += 2;
                        }
                    }

					if (aDbDataQuery.OrderByStatements.Count > 0)
					{
						// Order terms are separated by ", ", with each term built from the field's
						// module, table, name or alias and sort direction.
						aQuery += " ORDER BY ";
						int n = 0;
						foreach (DbDataQueryOrderByStatement iDbQueryOrderBy in aDbDataQuery.OrderByStatements)
						{
							if (n > 0)
							{
								aQuery += ", ";
							}

                            if (iDbQueryOrderBy.Sorting == DataSortingOrder.Random)
                            {
                                // A Random sort is written as NEWID(), which gives each row a new
                                // unique identifier and so orders rows randomly. The field is not
                                // read at all.
                                aQuery += "NEWID()";
                            }
                            else
                            {
                                // Cross-module order fields get the database prefix by the same
                                // comparison against the query's module as the field list.
                                if (iDbQueryOrderBy.Field.DataModule != null && iDbQueryOrderBy.Field.DataModule != "" && iDbQueryOrderBy.Field.DataModule != aDbDataQuery.DataModule)
                                {
                                    string databaseName = GetDatabaseName(iDbQueryOrderBy.Field.DataModule);
                                    aQuery += "[" + (databaseName == "" ? iDbQueryOrderBy.Field.DataModule : databaseName).ToUpper() + "].dbo.";
                                }

                                // Alias over table, both upper-cased. This prefixes the column
                                // part that follows.
                                if ((iDbQueryOrderBy.Field.DataTableAlias != null) && (iDbQueryOrderBy.Field.DataTableAlias != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.DataTableAlias.ToUpper() + "].";
                                }
                                else if ((iDbQueryOrderBy.Field.DataTable != null) && (iDbQueryOrderBy.Field.DataTable != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.DataTable.ToUpper() + "].";
                                }

                                // A field alias replaces the column name entirely, so ordering by
                                // a SELECT alias works. The alias is written with a trailing
                                // space.
                                if ((iDbQueryOrderBy.Field.Alias != null) && (iDbQueryOrderBy.Field.Alias != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.Alias.ToUpper() + "] ";
                                }
                                else if (iDbQueryOrderBy.Field.IsNameAsScript || iDbQueryOrderBy.Field.IsGlobal)
                                {
                                    string intpName = "";

                                    // A global order field also has its Name assigned on the field
                                    // object itself.
                                    if (iDbQueryOrderBy.Field.IsGlobal) iDbQueryOrderBy.Field.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";

                                    ScriptInterpreter.Interpret(iDbQueryOrderBy.Field.Name, out intpName, someInterpretationVariables);

                                    aQuery += "[" + intpName.ToUpper() + "]";
                                }
                                else
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.Name.ToUpper() + "]";
                                }

                                // The direction keyword is appended right after the name. For
                                // example, Name "price" with Descending gives "[PRICE]DESC", and
                                // an alias gives "[P] DESC". Any other sorting value adds no
                                // keyword.
                                switch (iDbQueryOrderBy.Sorting)
                                {
                                    case DataSortingOrder.Ascending:
                                        aQuery += "ASC";
                                        break;
                                    case DataSortingOrder.Descending:
                                        aQuery += "DESC";
                                        break;
                                }
                            }

							// First-item flag for the ", " separator.
							n += 2;
						}
					}

					break;
				
				case DbDataQuery.DbDataQueryType.Update :

					// The UPDATE target is the query's DataTable, bracketed without a database
					// prefix or upper-casing.
					aQuery = "UPDATE ";

					aQuery += "[" + aDbDataQuery.DataTable + "]";

					aQuery += " SET ";

					o = 0;
					// Each field becomes a "[NAME]=value" assignment in the SET list, with commas
					// between assignments.
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
						if (o > 0)
						{
							aQuery += ",";

						}

                        // Column names resolve as elsewhere: script or global names through the
                        // interpreter, plain names upper-cased.
                        if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                        {
                            string intpName = "";

                            if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                            ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                            aQuery += "[" + intpName.ToUpper() + "]="; ;
                        }
                        else
                        {
                            aQuery += "[" + iDbField.Name.ToUpper() + "]="; ;
                        }

                        // No value expression leaves this null, which is then written as NULL.
                        string value = null;

                        if (iDbField.Value != null)
                        {
                            value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                        }

                        // The same NULL, raw and quoted rules as in SELECT. For example, a String
                        // field with value It's gives [NAME]='It''s'.
                        if (value == null || value.ToUpper() == "%NULL()")
                        {
                            aQuery += "NULL";
                        }
                        else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                        {
                            aQuery += (value.Trim() == "" ? "NULL" : value);
                        }
                        else
                        {
                            aQuery += "'" + value.Replace("'", "''") + "'";
                        }
                        
                        // First-item flag for the comma between assignments.
                        o += 2;
					}

					//FROM
					if (aDbDataQuery.FromClause != null && aDbDataQuery.FromClause.Count > 0)
					{
						// SQL Server accepts UPDATE ... SET ... FROM with joins. The FROM part is
						// only written when FROM statements exist.
						aQuery += " FROM ";
						int n = 0;
						// Same FROM rendering as SELECT: jointure chains, optional unions, and
						// commas between statements.
						foreach (DbDataQueryFromStatement iDbQueryJoin in aDbDataQuery.FromClause)
						{
							if (n > 0)
							{
								aQuery += ",";
							}

                            foreach (DbDataQueryJointureStatement iDbQueryJointure in iDbQueryJoin.JointureStatements)
                            {
                                // Join keyword rules match SELECT: None writes nothing, and
                                // unknown types fall back to INNER JOIN.
                                switch (iDbQueryJointure.Type)
                                {
                                    case DbDataQueryJointureType.Inner: aQuery += " INNER JOIN "; break;
                                    case DbDataQueryJointureType.Left: aQuery += " LEFT JOIN "; break;
                                    case DbDataQueryJointureType.Right: aQuery += " RIGHT JOIN "; break;
                                    case DbDataQueryJointureType.None: break;
                                    default: aQuery += " INNER JOIN "; break;
                                }

                                // Cross-module join tables are qualified the same way as in
                                // SELECT.
                                if (iDbQueryJointure.DataModule != null && iDbQueryJointure.DataModule != "" && iDbQueryJointure.DataModule != aDbDataQuery.DataModule)
                                {
                                    string databaseName = GetDatabaseName(iDbQueryJointure.DataModule);
                                    aQuery += "[" + (databaseName == "" ? iDbQueryJointure.DataModule : databaseName).ToUpper() + "].dbo.";
                                }


                                aQuery += "[" + iDbQueryJointure.DataTable + "] ";

                                if ((iDbQueryJointure.DataTableAlias != null) && (iDbQueryJointure.DataTableAlias != ""))
                                {
                                    aQuery += " AS [" + iDbQueryJointure.DataTableAlias.ToUpper() + "]";
                                }

                                // ON and the evaluated condition text follow only for real join
                                // types.
                                if (iDbQueryJointure.Type != DbDataQueryJointureType.None)
                                {
                                    aQuery += " ON ";

                                    string dtCondition = iDbQueryJointure.Condition.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

                                    aQuery += dtCondition;
                                }
                            }

                            // Union sub-queries are built recursively and parenthesised, with
                            // their messages merged into tsk.
                            if (iDbQueryJoin.UnionStatement != null
								&& iDbQueryJoin.UnionStatement.DataQuery != null)
							{
								switch (iDbQueryJoin.UnionStatement.Type)
								{
									case DbDataQueryUnionType.Union:
										aQuery += " UNION ";
										break;
								}

								string q = "";

								tsk.AddTaskResults(BuildQuery(iDbQueryJoin.UnionStatement.DataQuery, someInterpretationVariables, out q));

								aQuery += "(" + q + ")";
							}

							n += 2;
						}
					}

					//WHERE
					if (aDbDataQuery.IdFields.Count > 0)
					{
						// The UPDATE filter is an AND of equality tests over IdFields.
						aQuery += " WHERE ";
						int n = 0;
						foreach (DbField iDbField in aDbDataQuery.IdFields)
						{
							if (n > 0)
							{
								aQuery += " AND ";
							}

                            // Unlike the SELECT filter, a module equal to the query's own module
                            // is not qualified here.
                            if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
                            {
                                string databaseName = GetDatabaseName(iDbField.DataModule);
                                aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
                            }

                            // Alias over table for the prefix, both upper-cased. The SELECT filter
                            // ignores the alias at this point.
                            if ((iDbField.DataTableAlias != null) && (iDbField.DataTableAlias != ""))
                            {
                                aQuery += "[" + iDbField.DataTableAlias.ToUpper() + "].";
                            }
                            else if ((iDbField.DataTable != null) && (iDbField.DataTable != ""))
                            {
                                aQuery += "[" + iDbField.DataTable.ToUpper() + "].";
                            }

                            // A field alias, when set, is used as the column name in place of
                            // Name, and then the script name is skipped.
                            if ((iDbField.Alias != null) && (iDbField.Alias != ""))
                            {
                                aQuery += "[" + iDbField.Alias.ToUpper() + "]=";
                            }
                            else if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                            {
                                string intpName = "";

                                // A global filter field also has its Name assigned on the field
                                // object itself.
                                if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                                ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                                aQuery += "[" + intpName.ToUpper() + "]=";
                            }
                            else
                            {
                                aQuery += "[" + iDbField.Name.ToUpper() + "]=";
                            }

                            string value = null;

                            if (iDbField.Value != null)
                            {
                                value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                            }

                            // Missing or %NULL() values become NULL, giving "[COL]=NULL".
                            if (value == null || value.ToUpper() == "%NULL()")
                            {
                                aQuery += "NULL";
                            }
                            else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                // Raw for number-like types with blank meaning NULL, otherwise
                                // quoted with quotes doubled.
                                aQuery += (value.Trim() == "" ? "NULL" : value);
                            }
                            else
                            {
                                aQuery += "'" + value.Replace("'", "''") + "'";
                            }

                            n += 2;
                        }
                    }
					
					break;
				
				case DbDataQuery.DbDataQueryType.Delete :
					// The DELETE target is the query's DataTable, bracketed as given and without a
					// database prefix.
					aQuery = "DELETE FROM ";
					aQuery += "[" + aDbDataQuery.DataTable + "]";

					//WHERE
					if(aDbDataQuery.IdFields.Count > 0)
					{
						// With no IdFields the DELETE carries no WHERE at all and so targets every
						// row of the table.
						aQuery += " WHERE ";
						int n = 0;
						foreach (DbField iDbField in aDbDataQuery.IdFields)
						{
							if (n > 0)
							{
								aQuery += " AND ";
							}

                            // Filter columns here take no module, table or alias prefix, only the
                            // resolved name.
                            if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                            {
                                string intpName = "";

                                if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                                ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                                aQuery += "[" + intpName.ToUpper() + "]="; ;
                            }
                            else
                            {
                                aQuery += "[" + iDbField.Name.ToUpper() + "]="; ;
                            }

                            string value = null;

                            if (iDbField.Value != null)
                            {
                                value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                            }

                            // The same value rules as the other filters: NULL for missing or
                            // %NULL(), raw number-like types, and quoted text.
                            if (value == null || value.ToUpper() == "%NULL()")
                            {
                                aQuery += "NULL";
                            }
                            else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                aQuery += (value.Trim() == "" ? "NULL" : value);
                            }
                            else
                            {
                                aQuery += "'" + value.Replace("'", "''") + "'";
                            }
                            
                            n += 2;
						}
					}

					break;

				case DbDataQuery.DbDataQueryType.Insert :
					// Columns and values are written in two passes over the same Fields list, so
					// column i always pairs with value i.
					aQuery = "INSERT INTO ";
					aQuery += "[" + aDbDataQuery.DataTable + "]";

					aQuery += " (";
					
					o = 0;
					// First pass writes the bracketed column names, resolving script and global
					// names through the interpreter.
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
						if (o > 0)
						{
							aQuery += ",";

						}

                        if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                        {
                            string intpName = "";

                            // A global insert field also has its Name assigned on the field object
                            // itself, and the second pass does not read Name.
                            if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                            ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                            aQuery += "[" + intpName.ToUpper() + "]";
                        }
                        else
                        {
                            aQuery += "[" + iDbField.Name.ToUpper() + "]";
                        }
                        
                        o += 2;
					}

					// Closes the column list and opens the value list. An empty Fields list gives
					// "[T] () VALUES ()".
					aQuery += ") VALUES (";

					if (aDbDataQuery.Fields.Count > 0)
					{
						int n = 0;
						// Second pass evaluates each field's value expression in the same order as
						// the column list.
						foreach (DbField iDbField in aDbDataQuery.Fields)
						{
							if (n > 0)
							{
								aQuery += ",";	
							}

							string value = null;

                            if (iDbField.Value != null)
                            {
                                value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                            }

                            // A missing value or %NULL() inserts NULL into that column.
                            if (value == null || value.ToUpper() == "%NULL()")
                            {
                                aQuery += "NULL";
                            }
                            else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                // Number-like types are inserted raw, with blank meaning NULL. For
                                // example, a Bool field evaluating to "1" inserts 1.
                                aQuery += (value.Trim() == "" ? "NULL" : value);
                            }
                            else
                            {
                                // Text values are quoted with doubled single quotes.
                                aQuery += "'" + value.Replace("'", "''") + "'";
                            }
                            
                            n += 2;
						}
					
					}
					
					// Closes the value list whether or not any values were written.
					aQuery += ")";

					break;
			}

			// The log holds all evaluation and nested-union messages. The SQL text is returned
			// only through aQuery.
			return tsk;
		}

		/// <summary>
		/// Builds T-SQL from an advanced query, whose WHERE and HAVING are single expressions and
		/// which adds GROUP BY. UPDATE, DELETE and INSERT targets are always qualified with the
		/// query's database.
		/// </summary>
		protected override TaskLog Build(
			DbDataQueryAdvanced aDbDataQuery,
			Hashtable someInterpretationVariables,
			out string aQuery)
		{
            TaskLog tsk = new TaskLog();

			aQuery = "";
			int o;

			switch (aDbDataQuery.Type)
			{
				case DbDataQuery.DbDataQueryType.Select:

					// SELECT starts the same way as the simple builder, with DISTINCT and TOP
					// optional.
					aQuery = "SELECT ";

					if (aDbDataQuery.IsDistinct)
					{
						aQuery += " DISTINCT ";
					}

					// A Top of -1 or lower writes no TOP clause, and any value from 0 up is
					// written as given.
					if (aDbDataQuery.Top > -1)
					{
						aQuery += " TOP " + aDbDataQuery.Top.ToString() + " ";
					}

					// First-item flag for the field list commas.
					o = 0;
					//FIELDS
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
                        if (o > 0)
                        {
                            aQuery += ",";
                        }

                        // Fields without a value expression are column references. Here the prefix
                        // is built before the wildcard test, so "*" also gets module and table
                        // prefixes.
                        if (iDbField.Value == null)
                        {
                            // Qualified only when the field's module differs from the query's
                            // module, with the lookup falling back to the module name.
                            if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
                            {
                                string databaseName = GetDatabaseName(iDbField.DataModule);
                                aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
                            }

                            // Alias over table, both upper-cased, unlike the simple builder's
                            // column path, which ignores the alias.
                            if ((iDbField.DataTableAlias != null) && (iDbField.DataTableAlias != ""))
                            {
                                aQuery += "[" + iDbField.DataTableAlias.ToUpper() + "].";
                            }
                            else if ((iDbField.DataTable != null) && (iDbField.DataTable != ""))
                            {
                                aQuery += "[" + iDbField.DataTable.ToUpper() + "].";
                            }

                            // A wildcard field writes "*" after any prefix. For example, alias "o"
                            // gives "[O].*".
                            if (iDbField.IsAll)
                            {
                                aQuery += "*";
                            }
                            else
                            {
                                if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                                {
                                    string intpName = "";

                                    // A global field has its Name assigned on the field object
                                    // itself before interpretation.
                                    if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                                    ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                                    aQuery += "[" + intpName.ToUpper() + "]"; ;
                                }
                                else
                                {
                                    aQuery += "[" + iDbField.Name.ToUpper() + "]"; ;
                                }

                                // A non-empty alias adds " AS [ALIAS]" to a named column. A
                                // wildcard never gets one.
                                if ((iDbField.Alias != null)
                                    && (iDbField.Alias != ""))
                                {
                                    aQuery += " AS [" + iDbField.Alias.ToUpper() + "]";
                                }
                            }
                        }
                        else
                        {
                            // Value fields are constant columns. Evaluation messages go to tsk.
                            string dtValue = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

                            // Number-like types are raw, and blank becomes NULL. For example,
                            // Float "3.5" gives 3.5.
                            if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                aQuery += (dtValue.Trim() == "" ? "NULL" : dtValue);
                            }
                            else
                            {
                                // Other types are quoted with doubled single quotes.
                                aQuery += "'" + dtValue.Replace("'", "''") + "'";
                            }

                            if ((iDbField.Alias != null)
                                && (iDbField.Alias != ""))
                            {
                                aQuery += " AS [" + iDbField.Alias.ToUpper() + "]";
                            }
                        }

                        o += 2;
					}

					// FROM is always written, and FromClause is iterated without a null check. So
					// an advanced SELECT needs at least one FROM statement, and has no fallback to
					// DataTable.
					aQuery += " FROM ";

					//FROM CLAUSE
					int qi = 0;

					foreach (DbDataQueryFromStatement iDbQueryFrom in aDbDataQuery.FromClause)
					{
                        if (qi > 0)
                        {
                            aQuery += ",";
                        }

                        // The jointure chain renders as in the simple builder: a None jointure
                        // gives a bare table, and other types give a join keyword plus ON.
                        foreach (DbDataQueryJointureStatement iDbQueryJointure in iDbQueryFrom.JointureStatements)
                        {
                            switch (iDbQueryJointure.Type)
                            {
                                case DbDataQueryJointureType.Inner: aQuery += " INNER JOIN "; break;
                                case DbDataQueryJointureType.Left: aQuery += " LEFT JOIN "; break;
                                case DbDataQueryJointureType.Right: aQuery += " RIGHT JOIN "; break;
                                case DbDataQueryJointureType.None: break;
                                // Unknown join types are written as INNER JOIN.
                                default: aQuery += " INNER JOIN "; break;
                            }

                            // Cross-module join tables get the "[DATABASE].dbo." prefix.
                            if (iDbQueryJointure.DataModule != null && iDbQueryJointure.DataModule != "" && iDbQueryJointure.DataModule != aDbDataQuery.DataModule)
                            {
                                string databaseName = GetDatabaseName(iDbQueryJointure.DataModule);
                                aQuery += "[" + (databaseName == "" ? iDbQueryJointure.DataModule : databaseName).ToUpper() + "].dbo.";
                            }

                            // Table kept in its given case, followed by a space. The alias is
                            // upper-cased.
                            aQuery += "[" + iDbQueryJointure.DataTable + "] ";

                            if ((iDbQueryJointure.DataTableAlias != null) && (iDbQueryJointure.DataTableAlias != ""))
                            {
                                aQuery += " AS [" + iDbQueryJointure.DataTableAlias.ToUpper() + "]";
                            }

                            if (iDbQueryJointure.Type != DbDataQueryJointureType.None)
                            {
                                aQuery += " ON ";

                                // The ON condition is evaluated to literal text and inserted
                                // as-is.
                                string dtCondition = iDbQueryJointure.Condition.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

                                aQuery += dtCondition;
                            }
                        }
                        
                        // A union sub-query follows the jointure chain when present. Only the
                        // Union type writes a keyword before the parentheses.
                        if (iDbQueryFrom.UnionStatement != null
							&& iDbQueryFrom.UnionStatement.DataQuery != null)
						{
							switch (iDbQueryFrom.UnionStatement.Type)
							{
								case DbDataQueryUnionType.Union:
									aQuery += " UNION ";
									break;
							}

							string q = "";

							// Nested query built through the base BuildQuery, with its messages
							// merged.
							tsk.AddTaskResults(BuildQuery(iDbQueryFrom.UnionStatement.DataQuery, someInterpretationVariables, out q));

							aQuery += "(" + q + ")";
						}

						qi += 2;
					}
					
                    //WHERE
                    if(aDbDataQuery.WhereClause != null)
                    {
                        // The whole WHERE clause is one expression, evaluated to literal text and
                        // appended verbatim.
                        aQuery += " WHERE ";
                        string dtWhereClause = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                        aQuery += dtWhereClause;
                    }

					//GROUP
					if (aDbDataQuery.GroupByClause != null)
					{
						// Group fields are separated by ", ". Any Alias that is not null is used
						// instead of the table and name.
						aQuery += " GROUP BY ";

						int n = 0;
						foreach (DbField iDbField in aDbDataQuery.GroupByClause.Fields)
						{
							if (n > 0)
							{
								aQuery += ", ";
							}

							if (iDbField.Alias != null)
							{
								aQuery += "[" + iDbField.Alias.ToUpper() + "]";
							}
							else
							{
                                // The database prefix is only considered when a table is set, so a
                                // module without a table adds nothing.
                                if (iDbField.DataTable != null && iDbField.DataTable != "")
                                {
                                    if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
                                    {
                                        string databaseName = GetDatabaseName(iDbField.DataModule);
                                        aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";
                                    }

                                    // The table name is bracketed as given, without upper-casing.
                                    aQuery += "[" + iDbField.DataTable + "].";
                                }

                                if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                                {
                                    string intpName = "";

                                    // A global group field has its Name assigned on the field
                                    // object itself.
                                    if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                                    ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                                    aQuery += "[" + intpName.ToUpper() + "]";
                                }
                                else
                                {
                                    aQuery += "[" + iDbField.Name.ToUpper() + "]";
                                }
                            }

                            n += 2;
						}
					}

					//HAVING
					if (aDbDataQuery.HavingClause != null)
					{
						// The HAVING text comes from the clause's DataExpression and is evaluated
						// to literal text like WHERE.
						aQuery += " HAVING ";
						string dtHavingClause = aDbDataQuery.HavingClause.DataExpression.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
						aQuery += dtHavingClause;
					}

					//ORDER BY
					if (aDbDataQuery.OrderByStatements.Count > 0)
					{
						// ORDER BY uses the same rules as the simple builder: NEWID() for Random,
						// alias over name, and ASC or DESC appended after the name.
						aQuery += " ORDER BY ";
						int n = 0;
						foreach (DbDataQueryOrderByStatement iDbQueryOrderBy in aDbDataQuery.OrderByStatements)
						{
							if (n > 0)
							{
								aQuery += ", ";
							}

                            if (iDbQueryOrderBy.Sorting == DataSortingOrder.Random)
                            {
                                aQuery += "NEWID()";
                            }
                            else
                            {
                                // Cross-module order fields are qualified with the looked-up
                                // database name.
                                if (iDbQueryOrderBy.Field.DataModule != null && iDbQueryOrderBy.Field.DataModule != "" && iDbQueryOrderBy.Field.DataModule != aDbDataQuery.DataModule)
                                {
                                    string databaseName = GetDatabaseName(iDbQueryOrderBy.Field.DataModule);
                                    aQuery += "[" + (databaseName == "" ? iDbQueryOrderBy.Field.DataModule : databaseName).ToUpper() + "].dbo.";
                                }

                                if ((iDbQueryOrderBy.Field.DataTableAlias != null) && (iDbQueryOrderBy.Field.DataTableAlias != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.DataTableAlias.ToUpper() + "].";
                                }
                                else if ((iDbQueryOrderBy.Field.DataTable != null) && (iDbQueryOrderBy.Field.DataTable != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.DataTable.ToUpper() + "].";
                                }

                                // A set alias replaces the column name and is followed by a space
                                // before the direction.
                                if ((iDbQueryOrderBy.Field.Alias != null) && (iDbQueryOrderBy.Field.Alias != ""))
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.Alias.ToUpper() + "] ";
                                }
                                else if (iDbQueryOrderBy.Field.IsNameAsScript || iDbQueryOrderBy.Field.IsGlobal)
                                {
                                    string intpName = "";

                                    // A global order field has its Name assigned on the field
                                    // object itself.
                                    if (iDbQueryOrderBy.Field.IsGlobal) iDbQueryOrderBy.Field.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";

                                    ScriptInterpreter.Interpret(iDbQueryOrderBy.Field.Name, out intpName, someInterpretationVariables);

                                    aQuery += "[" + intpName.ToUpper() + "]";
                                }
                                else
                                {
                                    aQuery += "[" + iDbQueryOrderBy.Field.Name.ToUpper() + "]";
                                }

                                // Ascending and Descending add ASC or DESC. Other sorting values
                                // add nothing.
                                switch (iDbQueryOrderBy.Sorting)
                                {
                                    case DataSortingOrder.Ascending:
                                        aQuery += "ASC";
                                        break;
                                    case DataSortingOrder.Descending:
                                        aQuery += "DESC";
                                        break;
                                }
                            }

                            n += 2;
						}
					}

					break;

				case DbDataQuery.DbDataQueryType.Update:
					
					aQuery = "UPDATE ";
					
					// The UPDATE target is always prefixed with the query's own database. For
					// example, module "Main" with an empty lookup gives "[MAIN].dbo.[Table]".
					string updDatabaseName = GetDatabaseName(aDbDataQuery.DataModule);
					aQuery += "[" + (updDatabaseName == "" ? aDbDataQuery.DataModule : updDatabaseName).ToUpper() + "].dbo.";
                    aQuery += "[" + aDbDataQuery.DataTable + "]";

					aQuery += " SET ";

					o = 0;
					// SET assignments may carry module and table prefixes, unlike the simple
					// builder's SET list.
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
						if (o > 0)
						{
							aQuery += ",";

						}

						// Only fields from another module get a second database prefix.
						if (iDbField.DataModule != null && iDbField.DataModule != "" && iDbField.DataModule != aDbDataQuery.DataModule)
						{
							string databaseName = GetDatabaseName(iDbField.DataModule);
							aQuery += "[" + (databaseName == "" ? iDbField.DataModule : databaseName).ToUpper() + "].dbo.";	
						}

                        // Any non-null table is written, upper-cased, before the column name.
                        if (iDbField.DataTable != null)
                        {
                            aQuery += "[" + iDbField.DataTable.ToUpper() + "].";
                        }

                        if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                        {
                            string intpName = "";

                            // A global field has its Name assigned on the field object itself.
                            if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";

                            ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                            aQuery += "[" + intpName.ToUpper() + "]="; ;
                        }
                        else
                        {
                            aQuery += "[" + iDbField.Name.ToUpper() + "]="; ;
                        }

                        string value = null;

                        if (iDbField.Value != null)
                        {
                            value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                        }

                        // Missing or %NULL() values set the column to NULL.
                        if (value == null || value.ToUpper() == "%NULL()")
                        {
                            aQuery += "NULL";
                        }
                        else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                             || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                        {
                            // Number-like types are raw, with blank meaning NULL. Other types are
                            // quoted with doubled quotes.
                            aQuery += (value.Trim() == "" ? "NULL" : value);
                        }
                        else
                        {
                            aQuery += "'" + value.Replace("'", "''") + "'";
                        }
                        
                        o += 2;
					}

					//FROM
					if (aDbDataQuery.FromClause != null && aDbDataQuery.FromClause.Count > 0)
					{
                        // UPDATE ... FROM with joins is written only when FROM statements exist,
                        // using the same jointure and union rendering as SELECT.
                        aQuery += " FROM ";
						int n = 0;
						foreach (DbDataQueryFromStatement iDbQueryJoin in aDbDataQuery.FromClause)
						{
							if (n > 0)
							{
                                aQuery += ",";
                            }

                            foreach (DbDataQueryJointureStatement iDbQueryJointure in iDbQueryJoin.JointureStatements)
                            {
                                switch (iDbQueryJointure.Type)
                                {
                                    case DbDataQueryJointureType.Inner: aQuery += " INNER JOIN "; break;
                                    case DbDataQueryJointureType.Left: aQuery += " LEFT JOIN "; break;
                                    case DbDataQueryJointureType.Right: aQuery += " RIGHT JOIN "; break;
                                    case DbDataQueryJointureType.None: break;
                                    // Unknown join types fall back to INNER JOIN.
                                    default: aQuery += " INNER JOIN "; break;
                                }

                                if (iDbQueryJointure.DataModule != null && iDbQueryJointure.DataModule != "" && iDbQueryJointure.DataModule != aDbDataQuery.DataModule)
                                {
                                    string databaseName = GetDatabaseName(iDbQueryJointure.DataModule);
                                    aQuery += "[" + (databaseName == "" ? iDbQueryJointure.DataModule : databaseName).ToUpper() + "].dbo.";
                                }


                                aQuery += "[" + iDbQueryJointure.DataTable + "] ";

                                if ((iDbQueryJointure.DataTableAlias != null) && (iDbQueryJointure.DataTableAlias != ""))
                                {
                                    aQuery += " AS [" + iDbQueryJointure.DataTableAlias.ToUpper() + "]";
                                }

                                if (iDbQueryJointure.Type != DbDataQueryJointureType.None)
                                {
                                    aQuery += " ON ";

                                    // The join condition is evaluated to literal text and inserted
                                    // verbatim.
                                    string dtCondition = iDbQueryJointure.Condition.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);

                                    aQuery += dtCondition;
                                }
                            }

                            if (iDbQueryJoin.UnionStatement != null
								&& iDbQueryJoin.UnionStatement.DataQuery != null)
							{
								switch (iDbQueryJoin.UnionStatement.Type)
								{
									case DbDataQueryUnionType.Union:
										aQuery += " UNION ";
										break;
								}

								string q = "";

								// The nested union query is built through BuildQuery, and its
								// messages are merged into tsk.
								tsk.AddTaskResults(BuildQuery(iDbQueryJoin.UnionStatement.DataQuery, someInterpretationVariables, out q));

								aQuery += "(" + q + ")";
							}

							n += 2;
						}
					}

					//WHERE
					if (aDbDataQuery.WhereClause != null)
					{
						// The WHERE clause is one evaluated expression. With no WhereClause the
						// UPDATE has no filter.
						aQuery += " WHERE ";
						string dtWhereClause = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
						aQuery += dtWhereClause;
                    }

					break;

				case DbDataQuery.DbDataQueryType.Delete:
					aQuery = "DELETE FROM ";

					// The DELETE target is qualified with the query's database, falling back to
					// the module name when the lookup is empty.
					string delDatabaseName = GetDatabaseName(aDbDataQuery.DataModule);
					aQuery += "[" + (delDatabaseName == "" ? aDbDataQuery.DataModule : delDatabaseName).ToUpper() + "].dbo.";
                    aQuery += "[" + aDbDataQuery.DataTable + "]";

                    //WHERE
                    if (aDbDataQuery.WhereClause != null)
                    {
                        // The WHERE clause comes from the evaluated expression. A null WhereClause
                        // leaves no filter, so every row of the table is targeted.
                        aQuery += " WHERE ";
                        string dtWhereClause = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                        aQuery += dtWhereClause;
                    }

                    break;

				case DbDataQuery.DbDataQueryType.Insert:
                    aQuery = "INSERT INTO ";

					// The INSERT target is qualified with the query's database in the same way as
					// UPDATE and DELETE.
					string insDatabaseName = GetDatabaseName(aDbDataQuery.DataModule);
					aQuery += "[" + (insDatabaseName == "" ? aDbDataQuery.DataModule : insDatabaseName).ToUpper() + "].dbo.";
					aQuery += "[" + aDbDataQuery.DataTable + "]";
					
					aQuery += " (";

					o = 0;
					// First pass writes the column names. The second pass writes values in the
					// same order, so columns and values stay paired by position.
					foreach (DbField iDbField in aDbDataQuery.Fields)
					{
						if (o > 0)
						{
							aQuery += ",";

						}

                        if (iDbField.IsNameAsScript || iDbField.IsGlobal)
                        {
                            string intpName = "";

                            // A global insert field has its Name assigned on the field object
                            // itself.
                            if (iDbField.IsGlobal) iDbField.Name = "%CURRENTVISITOR()->%CURRENTUICULTURE()";
                            ScriptInterpreter.Interpret(iDbField.Name, out intpName, someInterpretationVariables);

                            aQuery += "[" + intpName.ToUpper() + "]";
                        }
                        else
                        {
                            aQuery += "[" + iDbField.Name.ToUpper() + "]";
                        }

                        o += 2;
					}

					// An empty Fields list yields "() VALUES ()".
					aQuery += ") VALUES (";

					if (aDbDataQuery.Fields.Count > 0)
					{
						int n = 0;
						foreach (DbField iDbField in aDbDataQuery.Fields)
						{
							if (n > 0)
							{
								aQuery += ",";	
							}

							string value = null;

                            if (iDbField.Value != null)
                            {
                                value = iDbField.Value.GetValue(DataExpressionKind.Literal, this.ScriptInterpreter, ref tsk, someInterpretationVariables);
                            }

                            // A missing value or %NULL() inserts NULL.
                            if (value == null || value.ToUpper() == "%NULL()")
                            {
                                aQuery += "NULL";
                            }
                            else if (iDbField.ValueType == DbField.DbFieldValueTypeKind.Integer || iDbField.ValueType == DbField.DbFieldValueTypeKind.Float
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Bool
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.DateTime
                                 || iDbField.ValueType == DbField.DbFieldValueTypeKind.Object)
                            {
                                // Raw number-like values, with blank meaning NULL. For example, an
                                // Integer field evaluating to "" inserts NULL.
                                aQuery += (value.Trim() == "" ? "NULL" : value);
                            }
                            else
                            {
                                // Text values are quoted with each single quote doubled.
                                aQuery += "'" + value.Replace("'", "''") + "'";
                            }
                            
                            n += 2;
						}
					
					}
					
					aQuery += ")";

					break;
			}

            // Returns the accumulated log. The built SQL is only in aQuery, which stays empty for
            // an unmatched query Type.
            return tsk;
        }
    }
}
