/*
 * Turns query descriptions into PostgreSQL SQL text. Two Build overrides take either a simple or
 * an advanced query object. By its type (select, update, delete or insert) they append clauses to
 * one output string, wrapping identifiers in double quotes and mostly upper-casing schema, column
 * and alias names. Values and expressions are rendered through the inherited ScriptInterpreter
 * with the caller's interpretation variables, and their results are gathered into one TaskLog that
 * is returned. Union sub-queries are built by the inherited BuildQuery and wrapped in parentheses.
 * The simple form filters on AND-joined identifier fields, while the advanced form takes free
 * WHERE, GROUP BY, HAVING and LIMIT clauses.
 */
namespace cor_bizLibDatabase_blb.connectionKinds.postgreSql
{
  using libDatabase = raldelio.data.database;
  using query = raldelio.data.database.query;
  using tracking = raldelio.system.tracking;

  using System;
  using raldelio.data;
  using cor_bizLibDatabase_blb.classes.instances;
  using raldelio.system.script;
  using global::raldelio.data.database.query;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// Query builder for PostgreSql connections kind.
  /// </summary>
  public class DbQueryBuilder_PostgreSql : DbQueryBuilder
  {
    #region Constructors

    /// <summary>
    /// Fixes the database kind to PostgreSQL for the base builder; the data module dictionary is
    /// optional and is passed on as null when omitted.
    /// </summary>
    public DbQueryBuilder_PostgreSql(ScriptInterpreter aScriptInterpreter, DataModuleDictionary aDataModuleDictionary = null)
      : base(libDatabase.DatabaseKind.PostgreSQL, aScriptInterpreter, aDataModuleDictionary)
    {

    }

    #endregion

    #region Methods

    /// <summary>
    /// Renders a simple query into aQuery and returns the log of expression evaluations. Fields
    /// give the select list, the update assignments or the insert columns. IdFields become an
    /// AND-joined equality filter. A non-empty FromClause replaces the default single-table source.
    /// </summary>
    protected override tracking.TaskLog Build(query.DbDataQuerySimple aDbDataQuery, System.Collections.Hashtable someInterpretationVariables, out string aQuery)
    {
      // One log serves the whole build: each GetValue call below receives it by ref so its results
      // accumulate here, and union sub-builds are merged into it.
      tracking.TaskLog lTaskLog = new global::raldelio.system.tracking.TaskLog();

      string lStrValue, lStrFields, lStrTable;
      int i;
      // An out parameter must be assigned on every path, including the default case that builds
      // nothing.
      aQuery = "";

      switch (aDbDataQuery.Type)
      {
        #region Select
        case query.DbDataQuery.DbDataQueryType.Select:
          aQuery = "SELECT ";

          // i only marks whether an item has already been written. Any value above zero puts a
          // separator first, so stepping by 2 instead of 1 does not change the output.
          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            lStrFields = "";

            // In this simple builder an "all" field produces a bare * with no schema or table
            // prefix.
            if (lDbField.IsAll)
            {
              lStrFields += "*";
            }
            else
            {
              // A field without its own module falls back to the query's module, and that fallback
              // must be non-null because it is upper-cased. Example: module "sales", table
              // "orders", name "id" and alias "k" give "SALES"."orders"."ID" AS "K"; the table
              // keeps its case.
              if (lDbField.DataModule != null)
              {
                lStrValue = lDbField.DataModule;
              }
              else
              {
                lStrValue = aDbDataQuery.DataModule;
              }
              lStrFields += "\"" + lStrValue.ToUpper() + "\".";

              if (lDbField.DataTable != null && lDbField.DataTable != "")
              {
                lStrFields += "\"" + lDbField.DataTable + "\".";
              }

              lStrFields += "\"" + lDbField.Name.ToUpper() + "\"";

              if (lDbField.Alias != null && lDbField.Alias != "")
              {
                lStrFields += " AS \"" + lDbField.Alias.ToUpper() + "\"";
              }
            }

            aQuery += lStrFields;

            i = i + 2;
          }

          aQuery += " FROM ";
          // With no FromClause the source is the query's own module and table, e.g.
          // "SALES"."orders".
          if (aDbDataQuery.FromClause == null || aDbDataQuery.FromClause.Count == 0)
          {
            aQuery += "\"" + aDbDataQuery.DataModule.ToUpper() + "\".\"" + aDbDataQuery.DataTable + "\"";
          }
          else
          {
            i = 0;
            // Each from-statement is separated from the previous one by a comma, so several
            // statements form an implicit cross join.
            foreach (DbDataQueryFromStatement lFromClause in aDbDataQuery.FromClause)
            {
              if (i > 0)
              {
                aQuery += ",";
              }

              // Jointures within one from-statement are chained. A None jointure emits only the
              // table, while Inner, Left and Right put a JOIN keyword first and add an ON
              // condition, so a valid source starts with a None jointure. Example: None on orders,
              // then Inner on items, gives "SALES"."orders"  INNER JOIN "SALES"."items"  ON cond.
              foreach (DbDataQueryJointureStatement lJointureStatement in lFromClause.JointureStatements)
              {
                switch (lJointureStatement.Type)
                {
                  case DbDataQueryJointureType.Inner:
                    aQuery += " INNER JOIN ";
                    break;
                  case DbDataQueryJointureType.Left:
                    aQuery += " LEFT JOIN ";
                    break;
                  case DbDataQueryJointureType.Right:
                    aQuery += " RIGHT JOIN ";
                    break;
                  case DbDataQueryJointureType.None:
                    break;
                }

                if (lJointureStatement.DataModule != null)
                {
                  lStrValue = lJointureStatement.DataModule;
                }
                else
                {
                  lStrValue = aDbDataQuery.DataModule;
                }
                // The module is upper-cased but the table name is written as given.
                aQuery += "\"" + lStrValue.ToUpper() + "\".";

                aQuery += "\"" + lJointureStatement.DataTable + "\" ";

                if (lJointureStatement.DataTableAlias != null && lJointureStatement.DataTableAlias != "")
                {
                  aQuery += " AS \"" + lJointureStatement.DataTableAlias.ToUpper() + "\"";
                }

                if (lJointureStatement.Type != DbDataQueryJointureType.None)
                {
                  aQuery += " ON ";
                  // The condition expression is rendered as literal SQL text and appended
                  // unchanged, with no quoting or escaping.
                  lStrFields = lJointureStatement.Condition.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
                  aQuery += lStrFields;
                }
              }

              // A union is appended after this statement's joins. The sub-query is built by the
              // inherited BuildQuery with the same variables, its log is merged into this one, and
              // its text is wrapped in parentheses. Only the Union type writes a keyword; for any
              // other type no keyword is written before the parenthesised sub-query.
              if (lFromClause.UnionStatement != null && lFromClause.UnionStatement.DataQuery != null)
              {
                switch (lFromClause.UnionStatement.Type)
                {
                  case DbDataQueryUnionType.Union:
                    aQuery += " UNION ";
                    break;
                }

                lStrTable = "";
                lTaskLog.AddTaskResults(this.BuildQuery(lFromClause.UnionStatement.DataQuery, someInterpretationVariables, out lStrTable));

                aQuery += "(" + lStrTable + ")";
              }

              i = i + 2;
            }
          }

          // Identifier fields become equality tests joined by AND. Unlike the SET and INSERT
          // paths, each is qualified by its module and, if given, its table.
          if (aDbDataQuery.IdFields.Count > 0)
          {
            aQuery += " WHERE ";
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.IdFields)
            {
              if (i > 0)
              {
                aQuery += " AND ";
              }

              if (lDbField.DataModule != null)
              {
                lStrValue = lDbField.DataModule;
              }
              else
              {
                lStrValue = aDbDataQuery.DataModule;
              }
              aQuery += "\"" + lStrValue.ToUpper() + "\".";

              if (lDbField.DataTable != null && lDbField.DataTable != "")
              {
                aQuery += "\"" + lDbField.DataTable + "\".";
              }

              aQuery += "\"" + lDbField.Name.ToUpper() + "\"=";

              // The value is rendered via the interpreter and then typed. Integer, Float and Bool
              // go in bare, while DateTime, String and any other kind are wrapped in single quotes
              // with inner quotes doubled. Example: 42 as Integer gives =42, and it's as String
              // gives ='it''s'.
              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              i = i + 2;
            }
          }

          // Order items are written by alias when one is set, else by column name, both
          // unqualified and upper-cased, followed by ASC or DESC. Any other sorting value writes
          // no direction and leaves the database default.
          if (aDbDataQuery.OrderByStatements.Count > 0)
          {
            aQuery += " ORDER BY ";
            i = 0;
            foreach (DbDataQueryOrderByStatement lOrderByStatement in aDbDataQuery.OrderByStatements)
            {
              if (i > 0)
              {
                aQuery += ", ";
              }

              // A random sort writes RANDOM() and skips the name and direction for that item, but
              // still advances i so the next item gets a comma.
              if (lOrderByStatement.Sorting == DataSortingOrder.Random)
              {
                aQuery += "RANDOM()";

                i = i + 2;
                continue;
              }

              if (lOrderByStatement.Field.Alias != null && lOrderByStatement.Field.Alias != "")
              {
                aQuery += "\"" + lOrderByStatement.Field.Alias.ToUpper() + "\" ";
              }
              else
              {
                aQuery += "\"" + lOrderByStatement.Field.Name.ToUpper() + "\" ";
              }

              if (lOrderByStatement.Sorting == DataSortingOrder.Ascending)
              {
                aQuery += "ASC";
              }
              else if (lOrderByStatement.Sorting == DataSortingOrder.Descending)
              {
                aQuery += "DESC";
              }
              i = i + 2;
            }
          }
          break;
        #endregion Select
        #region Update
        // The simple update targets the query's module and table. SET columns and WHERE identifier
        // columns are written by bare upper-cased name without qualifiers, and their values are
        // typed as in the select filter.
        case query.DbDataQuery.DbDataQueryType.Update:
          aQuery = "UPDATE ";
          aQuery += "\"" + aDbDataQuery.DataModule.ToUpper() + "\".\"" + aDbDataQuery.DataTable + "\"";

          aQuery += " SET ";
          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            aQuery += "\"" + lDbField.Name.ToUpper() + "\"=";

            lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

            switch (lDbField.ValueType)
            {
              case libDatabase.DbField.DbFieldValueTypeKind.Integer:
              case libDatabase.DbField.DbFieldValueTypeKind.Float:
              case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                aQuery += lStrValue;
                break;
              case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
              case libDatabase.DbField.DbFieldValueTypeKind.String:
              default:
                aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                break;
            }

            i = i + 2;
          }

          // Without identifier fields no WHERE is written, so the update applies to every row of
          // the table.
          if (aDbDataQuery.IdFields.Count > 0)
          {
            aQuery += " WHERE ";
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.IdFields)
            {
              if (i > 0)
              {
                aQuery += " AND ";
              }

              aQuery += "\"" + lDbField.Name.ToUpper() + "\"=";

              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              i = i + 2;
            }
          }
          break;
        #endregion Update
        #region Delete
        case query.DbDataQuery.DbDataQueryType.Delete:
          // Delete takes only the target table and the optional AND-joined identifier filter. As
          // with update, no identifier fields means no WHERE clause and every row is affected.
          aQuery = "DELETE FROM ";
          aQuery += "\"" + aDbDataQuery.DataModule.ToUpper() + "\".\"" + aDbDataQuery.DataTable + "\"";

          if (aDbDataQuery.IdFields.Count > 0)
          {
            aQuery += " WHERE ";
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.IdFields)
            {
              if (i > 0)
              {
                aQuery += " AND ";
              }

              aQuery += "\"" + lDbField.Name.ToUpper() + "\"=";

              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              i = i + 2;
            }
          }
          break;
        #endregion Delete
        #region Insert
        // Columns and values are written in two passes over the same Fields collection, so the Nth
        // value lines up with the Nth column. With no fields the text ends in () VALUES ().
        case query.DbDataQuery.DbDataQueryType.Insert:
          aQuery = "INSERT INTO ";
          aQuery += "\"" + aDbDataQuery.DataModule.ToUpper() + "\".\"" + aDbDataQuery.DataTable + "\"";
          aQuery += " (";
          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            aQuery += "\"" + lDbField.Name.ToUpper() + "\"";

            i = i + 2;
          }
          aQuery += ") VALUES (";

          // The Count check only skips the loop; the closing parenthesis below is added in both
          // cases.
          if (aDbDataQuery.Fields.Count > 0)
          {
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
            {
              if (i > 0)
              {
                aQuery += ",";
              }

              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              i = i + 2;
            }
          }

          aQuery += ")";

          break;
        #endregion Insert
        // Unmatched query types return with aQuery empty.
        default:
          break;
      }

      // The log carries all GetValue and sub-query results; the SQL text leaves through aQuery.
      return lTaskLog;
    }

    /// <summary>
    /// Renders an advanced query. Compared with the simple form it adds DISTINCT, computed select
    /// items, a free WHERE expression, GROUP BY, HAVING and LIMIT. Its update and delete paths
    /// filter with the WHERE expression in place of identifier fields.
    /// </summary>
    protected override tracking.TaskLog Build(query.DbDataQueryAdvanced aDbDataQuery, System.Collections.Hashtable someInterpretationVariables, out string aQuery)
    {
      tracking.TaskLog lTaskLog = new global::raldelio.system.tracking.TaskLog();

      string lStrValue, lStrFields, lStrTable;
      int i;
      aQuery = "";

      switch (aDbDataQuery.Type)
      {
        #region Select
        case query.DbDataQuery.DbDataQueryType.Select:
          aQuery = "SELECT ";

          // DISTINCT is written with spaces on both sides, giving SELECT  DISTINCT with a doubled
          // space that the SQL parser ignores.
          if (aDbDataQuery.IsDistinct)
          {
            aQuery += " DISTINCT ";
          }

          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            lStrFields = "";

            // A field without a Value is a column reference. A field with a Value is a computed
            // item: its rendered value is written in place of a column, optionally followed by an
            // alias.
            if (lDbField.Value == null)
            {
              if (lDbField.DataModule != null)
              {
                lStrValue = lDbField.DataModule;
              }
              else
              {
                lStrValue = aDbDataQuery.DataModule;
              }
              // A table alias replaces both module and table in the qualifier: alias "o" with name
              // "id" gives "O"."ID". Without an alias the module comes first and the table,
              // upper-cased here, is added when given, as in "SALES"."ORDERS"."ID".
              if (lDbField.DataTableAlias == null || lDbField.DataTableAlias == "")
              {
                lStrFields += "\"" + lStrValue.ToUpper() + "\".";
              }

              if (lDbField.DataTableAlias != null && lDbField.DataTableAlias != "")
              {
                lStrFields += "\"" + lDbField.DataTableAlias.ToUpper() + "\".";
              }
              else if (lDbField.DataTable != null && lDbField.DataTable != "")
              {
                lStrFields += "\"" + lDbField.DataTable.ToUpper() + "\".";
              }

              // Here * keeps the qualifier built above, e.g. "O".*, and no alias is applied to it.
              if (lDbField.IsAll)
              {
                lStrFields += "*";
              }
              else
              {
                lStrFields += "\"" + lDbField.Name.ToUpper() + "\"";

                if (lDbField.Alias != null && lDbField.Alias != "")
                {
                  lStrFields += " AS \"" + lDbField.Alias.ToUpper() + "\"";
                }
              }
            }
            else
            {
              // The value goes straight into aQuery ahead of lStrFields, so the alias held in
              // lStrFields follows it: 5 as Integer with alias n gives 5 AS "N".
              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              if (lDbField.Alias != null && lDbField.Alias != "")
              {
                lStrFields += " AS \"" + lDbField.Alias.ToUpper() + "\"";
              }
            }

            aQuery += lStrFields;

            i = i + 2;
          }

          // FromClause is iterated without a null check, so an advanced select needs it set. Join
          // and union handling match the simple builder.
          aQuery += " FROM ";
          i = 0;
          foreach (DbDataQueryFromStatement lFromClause in aDbDataQuery.FromClause)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            foreach (DbDataQueryJointureStatement lJointureStatement in lFromClause.JointureStatements)
            {
              switch (lJointureStatement.Type)
              {
                case DbDataQueryJointureType.Inner:
                  aQuery += " INNER JOIN ";
                  break;
                case DbDataQueryJointureType.Left:
                  aQuery += " LEFT JOIN ";
                  break;
                case DbDataQueryJointureType.Right:
                  aQuery += " RIGHT JOIN ";
                  break;
                case DbDataQueryJointureType.None:
                  break;
              }

              if (lJointureStatement.DataModule != null)
              {
                lStrValue = lJointureStatement.DataModule;
              }
              else
              {
                lStrValue = aDbDataQuery.DataModule;
              }
              aQuery += "\"" + lStrValue.ToUpper() + "\".";

              aQuery += "\"" + lJointureStatement.DataTable + "\" ";

              if (lJointureStatement.DataTableAlias != null && lJointureStatement.DataTableAlias != "")
              {
                aQuery += " AS \"" + lJointureStatement.DataTableAlias.ToUpper() + "\"";
              }

              if (lJointureStatement.Type != DbDataQueryJointureType.None)
              {
                aQuery += " ON ";
                lStrFields = lJointureStatement.Condition.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
                aQuery += lStrFields;
              }
            }

            if (lFromClause.UnionStatement != null && lFromClause.UnionStatement.DataQuery != null)
            {
              switch (lFromClause.UnionStatement.Type)
              {
                case DbDataQueryUnionType.Union:
                  aQuery += " UNION ";
                  break;
              }

              lStrTable = "";
              lTaskLog.AddTaskResults(this.BuildQuery(lFromClause.UnionStatement.DataQuery, someInterpretationVariables, out lStrTable));

              aQuery += "(" + lStrTable + ")";
            }

            i = i + 2;
          }

          if (aDbDataQuery.WhereClause != null)
          {
            aQuery += " WHERE ";
            // The WHERE expression is rendered as literal text and appended as is; a null
            // WhereClause omits the clause.
            lStrFields = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
            aQuery += lStrFields;
          }

          // A GROUP BY item uses its alias whenever the alias is non-null. Otherwise it uses its
          // name, qualified by module and table only when a table is given. The name and table
          // keep their case, and the name carries a trailing space.
          if (aDbDataQuery.GroupByClause != null)
          {
            aQuery += " GROUP BY ";
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.GroupByClause.Fields)
            {
              if (i > 0)
              {
                aQuery += ", ";
              }

              if (lDbField.Alias != null)
              {
                aQuery += "\"" + lDbField.Alias.ToUpper() + "\"";
              }
              else
              {
                if (lDbField.DataTable != null && lDbField.DataTable != "")
                {
                  if (lDbField.DataModule != null)
                  {
                    lStrValue = lDbField.DataModule;
                  }
                  else
                  {
                    lStrValue = aDbDataQuery.DataModule;
                  }
                  aQuery += "\"" + lStrValue.ToUpper() + "\".";
                  aQuery += "\"" + lDbField.DataTable + "\".";
                }
                aQuery += "\"" + lDbField.Name + "\" ";
              }

              i = i + 2;
            }
          }

          // HAVING renders the clause's DataExpression in the same way as WHERE.
          if (aDbDataQuery.HavingClause != null)
          {
            aQuery += " HAVING ";
            lStrFields = aDbDataQuery.HavingClause.DataExpression.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
            aQuery += lStrFields;
          }

          if (aDbDataQuery.OrderByStatements.Count > 0)
          {
            aQuery += " ORDER BY ";
            i = 0;
            foreach (DbDataQueryOrderByStatement lOrderByStatement in aDbDataQuery.OrderByStatements)
            {
              if (i > 0)
              {
                aQuery += ", ";
              }

              if (lOrderByStatement.Sorting == DataSortingOrder.Random)
              {
                aQuery += "RANDOM()";

                i = i + 2;
                continue;
              }

              // Order items are qualified like select columns: by the table alias alone, or by the
              // module plus an optional upper-cased table. The field alias or name follows.
              if (lOrderByStatement.Field.DataModule != null)
              {
                lStrValue = lOrderByStatement.Field.DataModule;
              }
              else
              {
                lStrValue = aDbDataQuery.DataModule;
              }
              if (lOrderByStatement.Field.DataTableAlias == null || lOrderByStatement.Field.DataTableAlias == "")
              {
                aQuery += "\"" + lStrValue.ToUpper() + "\".";
              }

              if (lOrderByStatement.Field.DataTableAlias != null && lOrderByStatement.Field.DataTableAlias != "")
              {
                aQuery += "\"" + lOrderByStatement.Field.DataTableAlias.ToUpper() + "\".";
              }
              else if (lOrderByStatement.Field.DataTable != null && lOrderByStatement.Field.DataTable != "")
              {
                aQuery += "\"" + lOrderByStatement.Field.DataTable.ToUpper() + "\".";
              }

              if (lOrderByStatement.Field.Alias != null && lOrderByStatement.Field.Alias != "")
              {
                aQuery += "\"" + lOrderByStatement.Field.Alias.ToUpper() + "\" ";
              }
              else
              {
                aQuery += "\"" + lOrderByStatement.Field.Name.ToUpper() + "\" ";
              }

              if (lOrderByStatement.Sorting == DataSortingOrder.Ascending)
              {
                aQuery += "ASC";
              }
              else if (lOrderByStatement.Sorting == DataSortingOrder.Descending)
              {
                aQuery += "DESC";
              }
              i = i + 2;
            }
          }

          // A Top of -1 or less means no limit. Zero or more is appended, so Top 10 gives LIMIT 10
          // and Top 0 gives LIMIT 0.
          if (aDbDataQuery.Top > -1)
          {
            aQuery += " LIMIT " + aDbDataQuery.Top.ToString();
          }

          break;
        #endregion Select
        #region Update
        case query.DbDataQuery.DbDataQueryType.Update:
          aQuery = "UPDATE ";

          // Advanced update uses the query's module, upper-cased, and its table as given. Rows are
          // filtered only by the WHERE expression, so without one every row is updated.
          lStrValue = aDbDataQuery.DataModule;
          aQuery += "\"" + lStrValue.ToUpper() + "\".";

          aQuery += "\"" + aDbDataQuery.DataTable + "\"";
          aQuery += " SET ";
          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            aQuery += "\"" + lDbField.Name.ToUpper() + "\"=";

            lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

            switch (lDbField.ValueType)
            {
              case libDatabase.DbField.DbFieldValueTypeKind.Integer:
              case libDatabase.DbField.DbFieldValueTypeKind.Float:
              case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                aQuery += lStrValue;
                break;
              case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
              case libDatabase.DbField.DbFieldValueTypeKind.String:
              default:
                aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                break;
            }

            i = i + 2;
          }

          if (aDbDataQuery.WhereClause != null)
          {
            aQuery += " WHERE ";
            lStrValue = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
            aQuery += lStrValue;
          }
          break;
        #endregion Update
        #region Delete
        // Delete uses the same target as update; a null WhereClause deletes from the whole table.
        case query.DbDataQuery.DbDataQueryType.Delete:
          aQuery = "DELETE FROM ";

          lStrValue = aDbDataQuery.DataModule;
          aQuery += "\"" + lStrValue.ToUpper() + "\".";

          aQuery += "\"" + aDbDataQuery.DataTable + "\"";

          if (aDbDataQuery.WhereClause != null)
          {
            aQuery += " WHERE ";
            lStrValue = aDbDataQuery.WhereClause.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);
            aQuery += lStrValue;
          }
          break;
        #endregion Delete
        #region Insert
        // Insert matches the simple form: column names first, then values in the same order, each
        // typed and quoted as above.
        case query.DbDataQuery.DbDataQueryType.Insert:
          aQuery = "INSERT INTO ";

          lStrValue = aDbDataQuery.DataModule;
          aQuery += "\"" + lStrValue.ToUpper() + "\".";

          aQuery += "\"" + aDbDataQuery.DataTable + "\"";
          aQuery += " (";
          i = 0;
          foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
          {
            if (i > 0)
            {
              aQuery += ",";
            }

            aQuery += "\"" + lDbField.Name.ToUpper() + "\"";

            i = i + 2;
          }
          aQuery += ") VALUES (";

          if (aDbDataQuery.Fields.Count > 0)
          {
            i = 0;
            foreach (libDatabase.DbField lDbField in aDbDataQuery.Fields)
            {
              if (i > 0)
              {
                aQuery += ",";
              }

              lStrValue = lDbField.Value.GetValue(DataExpressionKind.Literal, ScriptInterpreter, ref lTaskLog, someInterpretationVariables);

              switch (lDbField.ValueType)
              {
                case libDatabase.DbField.DbFieldValueTypeKind.Integer:
                case libDatabase.DbField.DbFieldValueTypeKind.Float:
                case libDatabase.DbField.DbFieldValueTypeKind.Bool:
                  aQuery += lStrValue;
                  break;
                case libDatabase.DbField.DbFieldValueTypeKind.DateTime:
                case libDatabase.DbField.DbFieldValueTypeKind.String:
                default:
                  aQuery += "'" + lStrValue.Replace("'", "''") + "'";
                  break;
              }

              i = i + 2;
            }
          }

          aQuery += ")";

          break;
        #endregion Insert
        // Unmatched types leave aQuery empty.
        default:
          break;
      }

      return lTaskLog;
    }

    #endregion Methods
  }
}
