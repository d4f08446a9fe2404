/*
 * Provides a base data reader that reports no fields and no rows: Read and NextResult return
 * false, typed getters return zero, default or null values, and both schema tables are new and
 * empty. Every member is an override or virtual, so a derived reader can supply real data.
 * GetValue and IsDBNull both go through the integer indexer, so overriding that indexer changes
 * both. The constructor keeps the row limit and makes sure the caller's task log variable is not
 * null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;

using raldelio.data.repository;

using raldelio.data.objects;

using raldelio.system.tracking;


namespace garbeRen.classes.documents.handlers
{
    public class DocumentReader : DbDataReader
    {
        /// <summary>
        /// Defaults to the construction time as formatted by DateTime.ToString with the current
        /// culture; the setter may replace it.
        /// </summary>
        private string myGuId = System.DateTime.Now.ToString();
        public string GuId { get { return myGuId; } set { myGuId = value; } }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return 0; } }
        public override bool HasRows { get { return false; } }
        public override bool IsClosed { get { return false; } }
        public override int RecordsAffected { get { return -1; } }

        /// <summary>
        /// Row limit given to the constructor, kept as passed; -1 is the default.
        /// </summary>
        protected int myRowIndexMax = -1;

        public DocumentReader(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog, int aRowIndexMax = -1)
        {
            // The log is passed by ref, so a null log is replaced in the caller's variable too,
            // and later code can write to it without a null check.
            if (aTaskLog == null)
            {
                aTaskLog = new TaskLog();
            }
            myRowIndexMax = aRowIndexMax;
        }

        public override void Close() { }
        public override bool NextResult() { return false; }
        /// <summary>
        /// Always false here, so the row loop in LoadDocumentDataTable adds nothing from this base
        /// reader.
        /// </summary>
        public override bool Read() { return false; }
        public override bool GetBoolean(int aOrdinal) { return false; }
        public override byte GetByte(int aOrdinal) { return (byte)0; }
        public override char GetChar(int aOrdinal) { return (char)0; }
        public override DateTime GetDateTime(int aOrdinal) { return new DateTime(); }
        public override decimal GetDecimal(int aOrdinal) { return new decimal(0); }
        public override double GetDouble(int aOrdinal) { return 0.0; }
        public override float GetFloat(int aOrdinal) { return 0.0F; }
        public override Int16 GetInt16(int aOrdinal) { return (short)0; }
        public override int GetInt32(int aOrdinal) { return 0; }
        public override Int64 GetInt64(int aOrdinal) { return 0; }
        public override string GetString(int aOrdinal) { return null; }
        public override object this[string aName] { get { return null; } }
        public override object this[int aOrdinal] { get { return null; } }
        public override object GetValue(int aOrdinal) { return this[aOrdinal]; }
        /// <summary>
        /// A null from the integer indexer counts as a database null; this base indexer always
        /// returns null, so every ordinal reports true.
        /// </summary>
        public override bool IsDBNull(int aOrdinal) { object value = this[aOrdinal]; return (value == null); }
        public override int GetValues(object[] someArrayObjects) { return -1; }
        public override IEnumerator GetEnumerator() { return null; }
        public override Type GetFieldType(int aOrdinal) { return null; }
        public override string GetDataTypeName(int aOrdinal) { return null; }
        public override string GetName(int aOrdinal) { return null; }
        public override int GetOrdinal(string aName) { return -1; }
        public override Guid GetGuid(int aOrdinal) { return new Guid(); }
        /// <summary>
        /// A new empty table on each call; LoadDocumentDataTable adds rows to this table by
        /// ordinal, so its columns must line up with the field ordinals.
        /// </summary>
        public override DataTable GetSchemaTable() { return new DataTable(); }
        public virtual DataTable GetSchemaTableWithIndex() { return new DataTable(); }
        /// <summary>
        /// Partial reads of characters and bytes are not offered; callers must use the whole-value
        /// getters.
        /// </summary>
        public override Int64 GetChars(int aOrdinal, Int64 aDataOffset, char[] someBufferChars, int aBufferOffset, int aLength) { throw new System.NotSupportedException(); }
        public override Int64 GetBytes(int aOrdinal, Int64 aDataOffset, byte[] someBufferBytes, int aBufferOffset, int aLength) { throw new System.NotSupportedException(); }
    }

}
