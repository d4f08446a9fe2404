/*
 * Extends the base query with the parts of a full SELECT-style statement: DISTINCT, a row limit,
 * FROM sources, WHERE, GROUP BY, HAVING and ORDER BY. The clause objects are only stored here; no
 * SQL text is built in this class. UpdateDataTable retargets the query by rebuilding the FROM
 * clause around a single module and table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using raldelio.system.script;

namespace raldelio.data.database.query
{
   public class DbDataQueryAdvanced : DbDataQuery
    {
        private bool                            _mIsDistinct;
        /// <summary>
        /// Defaults to -1 rather than 0. The setter stores any value as given, without checking it.
        /// </summary>
        private int                             _mTop = -1;
        private DataExpression                  _mWhereClause;
        private List<DbDataQueryFromStatement>  _mFromClause = new List<DbDataQueryFromStatement>();
        private DbDataQueryGroupByStatement     _mGroupByClause;
        private DbDataQueryHavingStatement      _mHavingClause;
        private List<DbDataQueryOrderByStatement> _mOrderByStatements = new List<DbDataQueryOrderByStatement>();

        public DbDataQueryAdvanced (  )
        {}

        /// <summary>
        /// Sets the query kind and target through the base-class properties. Fields and all clauses
        /// keep their defaults.
        /// </summary>
        public DbDataQueryAdvanced (  DbDataQueryType aType,
                                      string          aDataModule,
                                      string          aDataTable   )
        {
            Type = aType;
            DataModule = aDataModule;
            DataTable = aDataTable;
        }

        #region Public Properties

        public bool IsDistinct
        {
            get { return _mIsDistinct; }
            set { _mIsDistinct = value; }
        }

        public int Top
        {
            get { return _mTop; }
            set { _mTop = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataQueryFromStatement> FromClause
        {
            get { return _mFromClause; }
            // Copies the given list, so a null value throws. OrderByStatements below stores the
            // caller's list itself instead.
            set { _mFromClause = new List<DbDataQueryFromStatement> ( value ); }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataExpression WhereClause
        {
            get { return _mWhereClause; }
            set { _mWhereClause = value; }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DbDataQueryGroupByStatement GroupByClause
        {
            get { return _mGroupByClause; }
            set { _mGroupByClause = value; }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DbDataQueryHavingStatement HavingClause
        {
            get { return _mHavingClause; }
            set { _mHavingClause = value; }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataQueryOrderByStatement> OrderByStatements
        {
            get { return _mOrderByStatements; }
            // Stores the given reference as is, so later edits to that list change this query.
            set { _mOrderByStatements = value; }
        }
        #endregion

        #region Public Methods

       /// <summary>
       /// Sets DataModule on the query but leaves the base DataTable as it was; the new table is
       /// recorded only inside the jointure.
       /// </summary>
       public override void UpdateDataTable ( string aDataModule,
                                              string aDataTable )
        {
                DataModule = aDataModule;

                // Replaces the whole FROM clause with one statement holding one jointure of type
                // None, so any earlier sources, joins and union statements are dropped. For
                // example, calling it with module "sales" and table "orders" leaves exactly one
                // FROM entry, and that entry names sales and orders.
                FromClause = new List<DbDataQueryFromStatement> { new DbDataQueryFromStatement
                                                                 {
                                                                    JointureStatements = new List<DbDataQueryJointureStatement>
                                                                                         { new DbDataQueryJointureStatement
                                                                                           {
                                                                                               Type = DbDataQueryJointureType.None,
                                                                                               DataModule = aDataModule,
                                                                                               DataTable = aDataTable
                                                                                           } }
                                                                 } };
        }

        #endregion
    }
}
