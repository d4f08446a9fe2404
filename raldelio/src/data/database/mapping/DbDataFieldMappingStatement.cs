/*
 * Keeps a list of field mappings and finds those whose source or target field matches a given
 * name. GetFieldMappings asks each mapping for its field through GetSourceField or GetTargetField,
 * so each mapping's own direction decides which of its two fields is compared.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;


namespace raldelio.data.database.mapping
{
    public class DbDataFieldMappingStatement
    {
        public enum DbDataMappedFieldKind
        {
            None,
            Source,
            Target
        }

        #region Properties

        /// <summary>
        /// Not initialized, so the list must be assigned before GetFieldMappings runs; a null list
        /// throws as soon as the loop begins.
        /// </summary>
        private List<DbDataFieldMapping> myDataFieldMappings;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DbDataFieldMapping> DataFieldMappings
        {
            get { return myDataFieldMappings; }
            set { myDataFieldMappings = value; }
        }

        #endregion Properties

        public List<DbDataFieldMapping> GetFieldMappings(string aFieldName, DbDataMappedFieldKind aMappedFieldKind)
        {
            List<DbDataFieldMapping> tMappings = new List<DbDataFieldMapping>();

            foreach (DbDataFieldMapping tDataFieldMapping in myDataFieldMappings)
            {
                DbField tField = null;
                // With None as the kind no case matches, tField stays null and every mapping is
                // skipped, giving an empty list.
                switch (aMappedFieldKind)
                {
                    case (DbDataMappedFieldKind.Source):
                        tField = tDataFieldMapping.GetSourceField();
                        break;

                    case (DbDataMappedFieldKind.Target):
                        tField = tDataFieldMapping.GetTargetField();
                        break;

                }
                if (tField == null) continue;

                if (tField.Name == null)        continue;
                // Comparison is case-insensitive through ToUpper on both sides, so "CustId"
                // matches "CUSTID"; a null aFieldName throws here once a mapping with a named
                // field is reached.
                if (tField.Name.ToUpper() != aFieldName.ToUpper())      continue;
                tMappings.Add(tDataFieldMapping);
            }

            return tMappings;
        }

    }
}
