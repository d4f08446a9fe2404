/*
 * Describes one database query: its kind, target module, table and alias, the fields it reads or
 * writes, and an optional execution condition. The lookup methods scan the same field list and
 * return either the first match or a new filtered list, so changes made through Fields show up in
 * later lookups. UpdateDataTable is a virtual hook that does nothing here; subclasses override it
 * to point the query at another table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using raldelio.system.script;

namespace raldelio.data.database.query
{
    public abstract class DbDataQuery
    {
        public enum DbDataQueryType
        {
            Create,
            Select,
            Update,
            Delete,
            Insert,
            Duplicate,
            Drop
        }

        private bool _mIsTrackingEnabled;
        /// <summary>
        /// Each query gets a default name of "dataquery_" plus the local time down to milliseconds;
        /// the hour uses the 12-hour "hh" specifier.
        /// </summary>
        private string _mName = "dataquery_" + DateTime.Now.ToString("yyyyMMddhhmmssfff");
        private string _mDataModule;
        private string _mDataTable;
        private string _mDataTableAlias;
        /// <summary>
        /// New queries are Select queries until Type is set.
        /// </summary>
        private DbDataQueryType _mType = DbDataQueryType.Select;
        
        private List<DbField>     _mFields           = new List<DbField> ();
        
        private DataExpression    _mExecutionCondition;

        public DbDataQuery ()
        {
        }

        #region Public Properties

        public bool IsTrackingEnabled
        {
            get { return _mIsTrackingEnabled; }
            set { _mIsTrackingEnabled = value; }
        }

        public string Name
        {
            get { return _mName; }
            set { _mName = value; }
        }

        public string DataModule
        {
            get { return _mDataModule; }
            set { _mDataModule = value; }
        }

        public string DataTable
        {
            get { return _mDataTable; }
            set { _mDataTable = value; }
        }

        public string DataTableAlias
        {
            get { return _mDataTableAlias; }
            set { _mDataTableAlias = value; }
        }

        public DbDataQueryType Type
        {
            get { return _mType; }
            set { _mType = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbField> Fields
        {
            get { return _mFields; }
            // The setter copies the given list, so later changes to the caller's list do not reach
            // the query. A null value throws from the List constructor. The getter returns the
            // live list.
            set { _mFields = new List<DbField> ( value ); }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataExpression ExecutionCondition
        {
            get { return _mExecutionCondition; }
            set { _mExecutionCondition = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares GetName() with the argument in upper case, so "id" and "ID" match. Returns the
        /// first match in list order, or null if the argument is null or nothing matches.
        /// </summary>
        public DbField GetFieldWithBoundFieldName(string aBoundFieldName)
        {
            if ( aBoundFieldName != null && _mFields != null )
                foreach (DbField iDataField in _mFields)
                    if (iDataField.GetName().ToUpper().Equals(aBoundFieldName.ToUpper()))
                        return iDataField;

            return null;
        }

        /// <summary>
        /// For each field the alias is tested before the name, so the first field whose alias or
        /// name matches wins. aName and every Alias and Name checked before a match must be
        /// non-null, since ToUpper is called on them.
        /// </summary>
        public DbField GetDataFieldWithName ( string aName )
        {
            foreach (var oField in _mFields)
            {
                if ( oField.Alias.ToUpper ().Equals ( aName.ToUpper () ) )
                    return oField;

                if ( oField.Name.ToUpper().Equals(aName.ToUpper()) )
                    return oField;
            }

            return null;
        }

        /// <summary>
        /// Keeps list order. A field that is both a key and a foreign key is added only once,
        /// because each field is visited once.
        /// </summary>
        public List<DbField> GetKeyDataFields ()
        {
            var    oList = new List<DbField> ();
            foreach ( var oField in _mFields )
            {
                if ( oField.IsKey || oField.IsForeignKey )
                    oList.Add ( oField );
            }

            return oList;
        }

        public List<DbField> GetPrimaryKeyDataFields ()
        {
            var    oList = new List<DbField> ();
            foreach ( var oField in _mFields )
            {
                if ( oField.IsKey )
                    oList.Add ( oField );
            }

            return oList;
        }

        public List<DbField> GetForeignKeyDataFields ()
        {
            var    oList = new List<DbField> ();
            foreach ( var oField in _mFields )
            {
                if ( oField.IsForeignKey )
                    oList.Add ( oField );
            }

            return oList;
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Empty in the base class, so calling it on a query that does not override it changes
        /// nothing.
        /// </summary>
        public virtual void UpdateDataTable ( string  aDataModule,
                                              string  aDataTable )
        {
        }

        #endregion
    }
}
