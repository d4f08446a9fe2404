/*
 * Holds one FROM source of a query: an optional union statement and a list of jointure statements.
 * The jointure list starts empty, never null, and its setter copies the list it is given.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace raldelio.data.database.query
{
    public class DbDataQueryFromStatement
    {
        private DbDataQueryUnionStatement _mUnionStatement;
        private List<DbDataQueryJointureStatement>  _mJointureStatements = new List<DbDataQueryJointureStatement>();

        public DbDataQueryUnionStatement UnionStatement
        {
            get { return _mUnionStatement; }
            set { _mUnionStatement = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataQueryJointureStatement> JointureStatements
        {
            get { return _mJointureStatements; }
            // Copies the given list, so a null value throws and the caller's list stays separate
            // from this statement.
            set { _mJointureStatements = new List<DbDataQueryJointureStatement> ( value ); }
        }
    }
}
