/*
 * Builds a select query on the ECM_REFERENCE_DB data module that returns every column of the first
 * DESIGNWORKFLOW row whose NAME equals a given name. The table is read without joins, and the
 * filter is written as a script expression string that compares the NAME field with a text
 * literal.
 */
using System;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.system.script;

namespace pbl_bizLibSession_blb.dataqueries
{
    public class DataQueryDefinition_ecm_standard
    {
        public static DbDataQueryAdvanced GetDbDataQuery_SelectDesignWorkflowWithName(
            string aDesignWorkflowName,
            long aUserId)
        {
            // Top = 1 caps the result at one row, so if several rows share the name, only one
            // comes back.
            DbDataQueryAdvanced result = new DbDataQueryAdvanced()
            {
                Name = "GetDbDataQuery_SelectDesignWorkflowWithName",
                DataModule = "ECM_REFERENCE_DB",
                Type = DbDataQuery.DbDataQueryType.Select,
                Top = 1,
            };
            result.Fields.Add(new DbField()
            {
                DataTable = "DESIGNWORKFLOW",
                IsAll = true,
            });
            result.FromClause.Add(new DbDataQueryFromStatement()
            {
                JointureStatements =
                {
                    new DbDataQueryJointureStatement() { Type = DbDataQueryJointureType.None, DataTable = "DESIGNWORKFLOW" },
                },
            });
            result.WhereClause = new DataExpression(
                null,
                "#SqlEqual" + "(" +
                    "%SqlTable(\"DESIGNWORKFLOW\")" + "->" + "%SqlField(\"NAME\")" + ", " +
                    "#SqlText(\"" + aDesignWorkflowName.Replace("\"", "\"\"") + "\")" +
                " )");
            return result;
        }
    }
}
