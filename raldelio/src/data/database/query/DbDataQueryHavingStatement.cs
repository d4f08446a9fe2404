/*
 * Carries one DataExpression for a query's having statement; it starts null and nothing here
 * checks it.
 */
using System.Data.SqlClient;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQueryHavingStatement
    {
        #region Properties

        private DataExpression myDataExpression;

        public DataExpression DataExpression
        {
            get { return myDataExpression; }
            set { myDataExpression = value; }
        }

        #endregion Properties
    }
}
