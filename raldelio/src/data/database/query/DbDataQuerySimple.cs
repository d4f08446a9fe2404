/*
 * Extends DbDataQuery with a distinct flag, a Top value, the identifier fields, the from
 * statements and the order-by terms. All three lists start empty rather than null, so callers can
 * add to them at once. GetIdFieldWithBoundFieldName looks a name up among the identifier fields,
 * and UpdateDataTable points the query at another table by rewriting only the inherited module and
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;


using raldelio.system.script;

namespace raldelio.data.database.query
{
    public class DbDataQuerySimple : DbDataQuery
    {
        #region Properties

        private bool myIsDistinct = false;
        private int myTop = -1;
        private List<DbField> myIdFields = new List<DbField>();
        private List<DbDataQueryFromStatement> myFromClause = new List<DbDataQueryFromStatement>();
        private List<DbDataQueryOrderByStatement> myOrderByStatements = new List<DbDataQueryOrderByStatement>();

        public bool IsDistinct
        {
            get { return myIsDistinct; }
            set { myIsDistinct = value; }
        }

        public int Top
        {
            get { return myTop; }
            set { myTop = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbField> IdFields
        {
            get { return myIdFields; }
            set { myIdFields = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataQueryFromStatement> FromClause
        {
            get { return myFromClause; }
            set { myFromClause = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataQueryOrderByStatement> OrderByStatements
        {
            get { return myOrderByStatements; }
            set { myOrderByStatements = value; }
        }

        #endregion Properties

        #region Constructor

        public DbDataQuerySimple()
            : base() {}

        /// <summary>
        /// No base call is written, so the parameterless base constructor runs implicitly before
        /// Type, DataModule and DataTable are set.
        /// </summary>
        public DbDataQuerySimple(DbDataQueryType aType, string aDataModule, string aDataTable)
        {
            this.Type       = aType;
            this.DataModule = aDataModule;
            this.DataTable  = aDataTable;
        }

        #endregion Constructor

        /// <summary>
        /// Alias is tested before Name for each field in list order, case-insensitively, so the
        /// first field whose alias or name matches wins: with fields (Name "ID", Alias "Key") and
        /// (Name "KEY"), "key" returns the first. A null argument or a null list returns null.
        /// </summary>
        public DbField GetIdFieldWithBoundFieldName(string aBoundFieldName)
        {
            if ((aBoundFieldName != null) && (myIdFields != null))
            {
                foreach (DbField tDbField in myIdFields)
                {
                    if ((tDbField.Alias != null) && (tDbField.Alias.ToUpper().Equals(aBoundFieldName.ToUpper())==true)) { return tDbField; }
                    if ((tDbField.Name != null) && (tDbField.Name.ToUpper().Equals(aBoundFieldName.ToUpper()) == true)) { return tDbField; }
                }
            }

            return null;
        }

        /// <summary>
        /// Only DataModule and DataTable change; Type, the id fields, the from statements and the
        /// ordering keep their values.
        /// </summary>
        public override void UpdateDataTable(string aDataModule, string aDataTable)
        {
            this.DataModule = aDataModule;
            this.DataTable  = aDataTable;
        }

    }
}
