/*
 * Pairs two DbField values with a direction and resolves which one acts as source and which as
 * target. GetSourceField and GetTargetField read the same direction with mirrored switches, so for
 * each named direction they return opposite slots. Either may be null when its slot is unset.
 */
using System.Data.SqlClient;
using System.ComponentModel;


namespace raldelio.data.database.mapping
{
    public class DbDataFieldMapping
    {
        public enum DbDataFieldMappingDirection
        {
            None,
            Both,
            Field1ToField2,
            Field2ToField1
        }

        #region Properties

        /// <summary>
        /// Defaults to Both, which resolves exactly like Field1ToField2: field 1 is the source and
        /// field 2 is the target.
        /// </summary>
        private DbDataFieldMappingDirection myDirection = DbDataFieldMappingDirection.Both;
        private DbField myDbDataField1 = null;
        private DbField myDbDataField2 = null;

        public DbDataFieldMappingDirection Direction
        {
            get { return myDirection; }
            set { myDirection = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DbField DbDataField1
        {
            get { return myDbDataField1; }
            set { myDbDataField1 = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DbField DbDataField2
        {
            get { return myDbDataField2; }
            set { myDbDataField2 = value; }
        }

        #endregion Properties

        /// <summary>
        /// None and Both fall through to the Field1ToField2 case, so only Field2ToField1 swaps the
        /// roles; an enum value outside the named ones matches no case and yields null.
        /// </summary>
        public DbField GetSourceField()
        {
            DbField tReturnField = null;

            switch (myDirection)
            {
                case (DbDataFieldMappingDirection.None):
                case (DbDataFieldMappingDirection.Field1ToField2):
                case (DbDataFieldMappingDirection.Both):
                        tReturnField = myDbDataField1;
                    break;

                case (DbDataFieldMappingDirection.Field2ToField1):
                        tReturnField = myDbDataField2;
                    break;
            }

            return tReturnField;
        }

        /// <summary>
        /// Mirror of GetSourceField: with Direction set to Field2ToField1, for example, the source
        /// is DbDataField2 and the target is DbDataField1.
        /// </summary>
        public DbField GetTargetField()
        {
            DbField tReturnField = null;

            switch (myDirection)
            {
                case (DbDataFieldMappingDirection.None):
                case (DbDataFieldMappingDirection.Field1ToField2):
                case (DbDataFieldMappingDirection.Both):
                        tReturnField = myDbDataField2;
                    break;

                case (DbDataFieldMappingDirection.Field2ToField1):
                        tReturnField = myDbDataField1;
                    break;
            }

            return tReturnField;
        }

    }
}
