/*
 * Describes one join of a query: its join type, the data module and table joined, the alias that
 * names that table, and the DataExpression used as the join condition. Every member is a plain
 * settable value with no checks, so any of them can still be null or unset when read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQueryJointureStatement
    {
        #region Properties

        private DbDataQueryJointureType myType;
        private string myDataModule;
        private string myDataTable;
        private string myDataTableAlias;
        private DataExpression myCondition;

        public DbDataQueryJointureType Type
        {
            get { return myType; }
            set { myType = value; }
        }

        public string DataModule
        {
            get { return myDataModule; }
            set { myDataModule = value; }
        }

        public string DataTable
        {
            get { return myDataTable; }
            set { myDataTable = value; }
        }

        public string DataTableAlias
        {
            get { return myDataTableAlias; }
            set { myDataTableAlias = value; }
        }

        /// <summary>
        /// Content visibility makes designer serialization write the expression's own members
        /// inline.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataExpression Condition
        {
            get { return myCondition; }
            set { myCondition = value; }
        }

        #endregion Properties
    }
}
