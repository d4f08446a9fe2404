/*
 * Pairs one DbField with a DataSortingOrder to form a single ordering term; a query keeps several
 * of these in a list to sort by more than one field.
 */
using System.Data.SqlClient;
using System.ComponentModel;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQueryOrderByStatement
    {
        #region Properties

        private DbField myField;
        private DataSortingOrder mySorting;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DbField Field
        {
            get { return myField; }
            set { myField = value; }
        }

        public DataSortingOrder Sorting
        {
            get { return mySorting; }
            set { mySorting = value; }
        }

        #endregion Properties
    }
}
