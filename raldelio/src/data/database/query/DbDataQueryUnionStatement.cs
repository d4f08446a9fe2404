/*
 * Links a union type with the DbDataQueryAdvanced whose results are combined; both members are
 * plain settable values that start unset.
 */
using System;
using System.Data.SqlClient;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQueryUnionStatement
    {
        #region Properties

        private DbDataQueryUnionType myType;
        private DbDataQueryAdvanced myDataQuery;

        public DbDataQueryUnionType Type
        {
            get { return myType; }
            set { myType = value; }
        }
        
        public DbDataQueryAdvanced DataQuery
        {
            get { return myDataQuery; }
            set { myDataQuery = value; }
        }

        #endregion Properties
    }
}
