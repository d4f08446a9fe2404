/*
 * Holds the list of DbField values a query groups by; the list starts null and must be assigned
 * before use, and designer serialization writes its contents rather than a reference.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQueryGroupByStatement
    {
        #region Properties

        private List<DbField> myFields;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbField> Fields
        {
            get { return myFields; }
            set { myFields = value; }
        }

        #endregion Properties
    }
}
