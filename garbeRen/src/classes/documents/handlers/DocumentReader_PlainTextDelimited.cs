/*
 * Reads a delimited plain-text file row by row as a forward-only data reader. The constructor
 * takes the delimiters, encoding, header flag and schema variant from the repository file's
 * settings, builds the column schema from the first non-empty line, and then opens the stream that
 * Read consumes. Read splits each line into myFields through myGetFieldsOfLine, and the indexers
 * and typed getters serve values from that list, while lookups by name go through the schema's
 * Index. RecordsAffected and HasRows count lines with a reader of their own, so they leave the
 * read position alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;

using raldelio.data.repository;
using raldelio.system.tracking;
using raldelio.system.script;
using raldelio.data.objects;

using garbeRen.informationKinds.schemas;
using garbeRen.informationKinds.settings;

namespace garbeRen.classes.documents.handlers
{
    public class DocumentReader_PlainTextDelimited : DocumentReader
    {
        /// <summary>
        /// Replaced in the constructor by the schema built from the file's first line; FieldCount,
        /// GetSchemaTable and the lookups by name all read it.
        /// </summary>
        private DocumentSchema_TextTable myDocumentSchema = new DocumentSchema_TextTable();
        private string myFilePath = "";
        private string mySchemaVariantId = "*";
        /// <summary>
        /// These defaults stay in force when the settings object is not of the plain-text type; the
        /// constructor turns the word tab into a tab character.
        /// </summary>
        private string myFieldDelimiter = "tab";
        private string myTextDelimiter = "\"";
        private string myEncodingDesc = "UTF8";
        /// <summary>
        /// Overwritten in the constructor from myEncodingDesc before any file is opened.
        /// </summary>
        private Encoding myEncoding = Encoding.Default;
        /// <summary>
        /// Null until the constructor opens it, and again after Close; the reading members return
        /// false or nothing while it is null.
        /// </summary>
        private StreamReader myStreamReader;
        private bool myIsSizeFixed;
        private bool myHasHeader;
        /// <summary>
        /// -1 means not yet counted; RecordsAffected stores its result here and HasRows reuses it.
        /// </summary>
        private int myRecordsAffected = -1;
        /// <summary>
        /// Counts data rows returned by Read, so 0 also marks the first call, when the header line
        /// is skipped.
        /// </summary>
        private int myRowIndex;
        /// <summary>
        /// Fields of the current row, as unquoted strings.
        /// </summary>
        private List<string> myFields = new List<string>();

        /// <summary>
        /// For any format name other than the plain-text one, or with no file or configuration, the
        /// reader keeps its defaults and opens no stream, so Read returns false at once.
        /// </summary>
        public DocumentReader_PlainTextDelimited(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog, int aRowIndexMax = -1) 
            : base(aRepositoryFile, ref aTaskLog, aRowIndexMax)
        {
            // Because the parameter is passed by ref, a log created here reaches the caller.
            if (aTaskLog == null)
            {
                aTaskLog = new TaskLog();
            }
            if (aRepositoryFile == null)
            {
                return;
            }
            if (aRepositoryFile.Configuration == null)
            {
                return;
            }
            // The format name is compared in lower case, so its letter case in the configuration
            // does not matter.
            if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_plaintextdelimited")
            {
                if (aRepositoryFile.Configuration.SettingsDefinitionReference != null)
                {
                    if (aRepositoryFile.Configuration.SettingsDefinitionReference.Object is FormatSettings_File_PlainTextDelimited)
                    {
                        myFieldDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("fieldDelimiter");
                        myTextDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("textDelimiter");
                        myEncodingDesc = aRepositoryFile.Configuration.GetSettingsObjectStringValue("encoding");
                        // Only the text true, in any letter case, turns these flags on; anything
                        // else leaves them off.
                        myIsSizeFixed = aRepositoryFile.Configuration.GetSettingsObjectStringValue("isSizeFixed").ToLower().Equals("true");
                        myHasHeader = aRepositoryFile.Configuration.GetSettingsObjectStringValue("hasHeader").ToLower().Equals("true");
                        mySchemaVariantId = aRepositoryFile.Configuration.GetSettingsObjectStringValue("schemaVariantId");
                    }
                }
                // The word "tab" in any letter case becomes a real tab character, the text
                // delimiter "none" becomes no delimiter, and any other value is used as given.
                myFieldDelimiter = myFieldDelimiter != null && myFieldDelimiter.ToLower() == "tab" ? "\t" : myFieldDelimiter;
                myTextDelimiter = myTextDelimiter != null && myTextDelimiter.ToLower() == "none" ? "" : myTextDelimiter;
                myEncoding = EncodingHandler.GetEncoding(myEncodingDesc);
                // Must follow the delimiter and encoding setup above, because reading the first
                // line uses myEncoding and myGetFieldsOfLine uses both delimiters.
                myDocumentSchema = myGetDocumentSchemaFromRepositoryFileFirstLine(aRepositoryFile, ref aTaskLog);
                myStreamReader = null;
                try
                {
                    myFilePath = aRepositoryFile.GetPath();
                    // A failure to open is logged with medium criticality instead of thrown,
                    // leaving the stream null.
                    myStreamReader = new StreamReader(myFilePath, myEncoding);
                }
                catch (Exception e)
                {
                    aTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.Medium, "");
                }
            }
        }

        /// <summary>
        /// Strips one leading and one trailing text delimiter and turns each doubled delimiter
        /// inside into a single one, so "a""b" becomes a"b. Substring cuts exactly one character at
        /// each end.
        /// </summary>
        private string myRemoveQuotes(string aString)
        {
            if (aString == null)
            {
                return "";
            }
            if (aString.StartsWith(myTextDelimiter) && aString.EndsWith(myTextDelimiter))
            {
                aString = aString.Substring(1, aString.Length - 2).Replace(myTextDelimiter + myTextDelimiter, myTextDelimiter);
            }
            return aString;
        }

        /// <summary>
        /// Without a text delimiter this is a plain split on the first character of the field
        /// delimiter. With one, i scans ahead while j marks where the current field began, so a
        /// field delimiter inside quotes is not a boundary. Any exception ends parsing and returns
        /// the fields gathered so far; a null line gives an empty list.
        /// </summary>
        private List<string> myGetFieldsOfLine(string aLine)
        {
            List<string> fields = new List<string>();
            if (aLine != null)
            {
                try
                {
                    if (myFieldDelimiter.Length > 0)
                    {
                        if (string.IsNullOrEmpty(myTextDelimiter))
                        {
                            fields = aLine.Split(new char[] { myFieldDelimiter[0] }).ToList();
                        }
                        else
                        {
                            // Example with comma and double quote on a,"b,c",d: the first comma
                            // comes before any quote, giving a; at i=2 the quote comes first, so i
                            // jumps past the next quote reported after it; the following comma
                            // closes "b,c", which unquotes to b,c; the last search finds no comma
                            // and adds d.
                            int i = 0;
                            int j = 0;
                            while (i < aLine.Length)
                            {
                                int delimitorIndex = aLine.IndexOf(myFieldDelimiter, i);
                                int textDelimiterIndex = aLine.IndexOf(myTextDelimiter, i);
                                if (delimitorIndex == -1)
                                {
                                    fields.Add(myRemoveQuotes(aLine.Substring(j, aLine.Length - j)));
                                    i = aLine.Length;
                                }
                                else if (textDelimiterIndex == -1 | delimitorIndex < textDelimiterIndex)
                                {
                                    fields.Add(myRemoveQuotes(aLine.Substring(j, delimitorIndex - j)));
                                    // When the delimiter is the line's last character, this puts i
                                    // at the end and the loop stops, so no empty field follows it.
                                    i = j = delimitorIndex + 1;
                                }
                                else if (textDelimiterIndex < delimitorIndex)
                                {
                                    // Moves i one past the position the helper reports for the
                                    // next text delimiter searched from i+1; j stays put, so the
                                    // quoted part remains in the current field.
                                    i = raldelio.data.strings.StringHelper.GetIndexOfNextString(aLine, myTextDelimiter, i + 1) + 1;
                                    // If that leaves i at or past the end, the loop will stop, so
                                    // the open field is added here.
                                    if (i >= aLine.Length)
                                    {
                                        fields.Add(myRemoveQuotes(aLine.Substring(j, aLine.Length - j)));
                                    }
                                }
                                else
                                {
                                    // Reached only when both searches report the same position.
                                    i++;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    ;
                }
            }
            return fields;
        }

        /// <summary>
        /// Uses a reader of its own, closed afterward. Blank leading lines are skipped; an empty
        /// file gives a null line and so a schema with no columns, and a read error is logged and
        /// also leaves no columns.
        /// </summary>
        private DocumentSchema_TextTable myGetDocumentSchemaFromRepositoryFileFirstLine(
            RepositoryFile aRepositoryFile,
            ref TaskLog aTaskLog)
        {
            DocumentSchema_TextTable fileSchema = new DocumentSchema_TextTable();
            if (aTaskLog == null)
            {
                aTaskLog = new TaskLog();
            }
            if (aRepositoryFile != null)
            {
                List<string> lstFirstLineData = new List<string>();
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(aRepositoryFile.GetPath(), myEncoding);
                    string fistLine = "";
                    while (fistLine == "")
                    {
                        fistLine = sr.ReadLine();
                    }
                    lstFirstLineData = myGetFieldsOfLine(fistLine);
                }
                catch (Exception e)
                {
                    aTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.Medium, "");
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
                // A predefined text-table schema in the configuration, when present, supplies each
                // column's value type and a Size constraint; Size becomes -1 when the predefined
                // field has no constraint statement.
                DocumentSchema_TextTable preSchema = null;
                if (aRepositoryFile.Configuration.SchemaDefinitionReference != null)
                {
                    if (aRepositoryFile.Configuration.SchemaDefinitionReference.Object is DocumentSchema_TextTable)
                    {
                        preSchema = (DocumentSchema_TextTable)aRepositoryFile.Configuration.SchemaDefinitionReference.Object;
                    }
                }
                int i = -1;
                if (myHasHeader)
                {
                    foreach (string fieldString in lstFirstLineData)
                    {
                        // Index is incremented before it is assigned, so the first column gets 0,
                        // the ordinal that the value accessors take.
                        i++;
                        ObjectAttribute fieldAttribute = new ObjectAttribute(fieldString, ObjectAttributeValueType.Text);
                        fieldAttribute.Index = i;
                        if (preSchema != null)
                        {
                            // With a header, each column's text is its name and is matched to the
                            // predefined schema by label under mySchemaVariantId.
                            ObjectAttribute preSchemaField = preSchema.GetDataFieldWithLabel(mySchemaVariantId, fieldString);
                            if (preSchemaField != null)
                            {
                                fieldAttribute.ValueType = preSchemaField.ValueType;
                                fieldAttribute.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement()
                                {
                                    Attributes = new List<ObjectAttribute>() 
                                    { 
                                        new ObjectAttribute("Size", (preSchemaField.ValueConstraintStatement == null) ? -1 : preSchemaField.ValueConstraintStatement.GetAttributeValue("Size",DataExpressionKind.Literal)),
                                        new ObjectAttribute("IsNullable", ObjectAttributeValueType.Boolean)
                                    }
                                };
                            }
                        }
                        fileSchema.Detail.Attributes.Add(fieldAttribute);
                    }
                }
                else
                {
                    int indexOfCsvColumn = 0;
                    while (indexOfCsvColumn < lstFirstLineData.Count)
                    {
                        i++;
                        // Without a header, columns are named Column0, Column1 and so on, one per
                        // field of the first line.
                        ObjectAttribute fieldAttribute = new ObjectAttribute("Column" + indexOfCsvColumn, ObjectAttributeValueType.Text);
                        fieldAttribute.Index = i;
                        ObjectAttribute preSchemaField;
                        if (preSchema != null)
                        {
                            // Without a header, the predefined schema is matched by column
                            // position, which it numbers from 1.
                            preSchemaField = preSchema.GetDataFieldWithIndex(indexOfCsvColumn + 1);
                            if (preSchemaField != null)
                            {
                                // preset field name only when pre-schema has title
                                if (preSchemaField.Title != null)
                                {
                                    fieldAttribute.Name = preSchemaField.Title.GetLabel(mySchemaVariantId);
                                }
                                fieldAttribute.ValueType = preSchemaField.ValueType;
                                fieldAttribute.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement()
                                {
                                    Attributes = new List<ObjectAttribute>() 
                                    { 
                                        new ObjectAttribute("Size", (preSchemaField.ValueConstraintStatement == null) ? -1 : preSchemaField.ValueConstraintStatement.GetAttributeValue("Size",DataExpressionKind.Literal)),
                                        new ObjectAttribute("IsNullable", ObjectAttributeValueType.Boolean)
                                    }
                                };
                            }
                        }
                        fileSchema.Detail.Attributes.Add(fieldAttribute);
                        indexOfCsvColumn++;
                    }
                }
            }
            return fileSchema;
        }

        /// <summary>
        /// A second call does nothing, since the reader is set to null after closing.
        /// </summary>
        public override void Close()
        {
            if (myStreamReader != null)
            {
                myStreamReader.Close();
                myStreamReader = null;
            }
        }

        /// <summary>
        /// Reads the rest of the file without parsing it and returns false, as the file holds only
        /// one result set.
        /// </summary>
        public override bool NextResult()
        {
            if (myStreamReader != null) 
            {
                while (!myStreamReader.EndOfStream)
                {
                    myStreamReader.ReadLine();
                }
                return false;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// On the first call with a header, the header line is consumed before the end check. When
        /// myRowIndexMax is above -1 it caps the rows returned: with 2, the third call returns
        /// false. Blank lines count as rows too.
        /// </summary>
        public override bool Read()
        {
            if (myStreamReader != null)
            {
                if (myRowIndex == 0 && myHasHeader && !myStreamReader.EndOfStream)
                {
                    myStreamReader.ReadLine();
                }
                if (myStreamReader.EndOfStream || (myRowIndexMax > -1 && myRowIndex >= myRowIndexMax))
                {
                    return false;
                }
                string line = myStreamReader.ReadLine();
                // Replaces the previous row, so the getters always serve the latest Read.
                myFields = myGetFieldsOfLine(line);
                myRowIndex++;
                return true;
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// These typed getters parse the raw field, which the indexer only ever gives as a string,
        /// in the invariant culture. A missing field gives the type's default.
        /// </summary>
        public override bool GetBoolean(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                // Convert throws FormatException when the text does not parse, so True passes
                // while yes fails.
                return Convert.ToBoolean(objectValue, CultureInfo.InvariantCulture);
            }
            return false;
        }

        public override byte GetByte(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToByte(objectValue, CultureInfo.InvariantCulture);
            }
            return (byte)0;
        }

        public override char GetChar(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToChar(objectValue, CultureInfo.InvariantCulture);
            }
            return (Char)0;
        }

        public override DateTime GetDateTime(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToDateTime(objectValue, CultureInfo.InvariantCulture);
            }
            // A missing field gives DateTime's default value, not the current time.
            return new DateTime();
        }

        public override decimal GetDecimal(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                // With the invariant culture the dot is the decimal separator, so 1.5 reads as one
                // and a half whatever the machine's culture.
                return Convert.ToDecimal(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override double GetDouble(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToDouble(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override float GetFloat(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToSingle(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override Int16 GetInt16(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToInt16(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override Int32 GetInt32(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToInt32(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override Int64 GetInt64(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return Convert.ToInt64(objectValue, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public override string GetString(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            if (objectValue != null)
            {
                return objectValue.ToString();
            }
            // Unlike the typed getters, a missing field gives null here.
            return null;
        }

        /// <summary>
        /// A name lookup takes the schema Index as the list position in myFields. Both start at 0.
        /// </summary>
        public override object this[string aName] 
        {
            get 
            {
                if (myDocumentSchema != null)
                {
                    ObjectAttribute field = myDocumentSchema.GetDataFieldWithName(aName);
                    // The range check makes a name whose column is missing from a short row give
                    // null.
                    if (field != null && (field.Index >= 0) && (field.Index < myFields.Count))
                    {
                        return myFields[field.Index];
                    }
                }
                return null;
            }
        }

        public override object this[int aOrdinal]
        {
            get
            {
                if (myFields != null)
                {
                    // Null for any ordinal outside the current row, including before the first
                    // Read, when the list is empty.
                    if (((aOrdinal >= 0) == true) & (aOrdinal < myFields.Count))
                    {
                        return myFields[aOrdinal];
                    }
                }
                return null;
            }
        }

        public override Object GetValue(int aOrdinal)
        {
            return this[aOrdinal];
        }

        /// <summary>
        /// True only when the ordinal is outside the current row; an empty field is an empty string
        /// and does not count.
        /// </summary>
        public override bool IsDBNull(int aOrdinal)
        {
            object objectValue = this[aOrdinal];
            return objectValue == null;
        }

        /// <summary>
        /// Copies the row's fields into the caller's array, as many as it holds, and returns their
        /// number.
        /// </summary>
        public override int GetValues(object[] someArrayObjects)
        {
            if (myFields != null)
            {
                object[] objectValue = new object[myFields.Count];
                Int32 i = 0;
                foreach (string field in myFields)
                {
                    objectValue[i] = field;
                    i++;
                }
                // Example: a row of five fields and an array of three copies the first three and
                // returns 3.
                Array.Copy(objectValue, someArrayObjects, Math.Min(objectValue.Length, someArrayObjects.Length));
                return Math.Min(objectValue.Length, someArrayObjects.Length);
            }
            someArrayObjects = new object[0];
            return 0;
        }

        public override System.Collections.IEnumerator GetEnumerator()
        { 
            if (myFields != null)
            {
                return myFields.GetEnumerator();
            }
            return null;
        }

        public override Int32 Depth
        {
            get { return 0; }
        }

        /// <summary>
        /// Counts schema columns, not the fields of the current row, so a row can hold fewer or
        /// more values than this.
        /// </summary>
        public override Int32 FieldCount
        {
            get
            {
                if (myDocumentSchema != null)
                {
                    return myDocumentSchema.Detail.Attributes.Count;
                }
                return 0;
            }
        }

        public override bool HasRows
        {
            get 
            {
                int rowsAffected = myRecordsAffected;
                // The loop runs at most once, so it acts as a test: the count is taken only while
                // the cached value is -1, and later calls reuse it.
                while (rowsAffected == -1)
                {
                    myRecordsAffected = RecordsAffected;
                    break;
                }
                return myRecordsAffected > 0;
            }
        }

        /// <summary>
        /// Reports closed once the stream has reached its end, or after Close.
        /// </summary>
        public override bool IsClosed
        {
            get 
            {
                if (myStreamReader != null)
                {
                    return myStreamReader.EndOfStream;
                }
                return true;
            }
        }

        /// <summary>
        /// With a row cap set, reports the cap without reading the file. Otherwise counts every
        /// line, blank ones included, and subtracts one for a header: eleven lines with a header
        /// give 10. Any error gives 0, and each call stores its result in myRecordsAffected.
        /// </summary>
        public override Int32 RecordsAffected
        {
            get 
            {
                int recordsAffected = 0;
                if (myRowIndexMax != -1)
                {
                    recordsAffected = myRowIndexMax;
                }
                else
                {
                    StreamReader sr = null;
                    try
                    {
                        if (!string.IsNullOrEmpty(myFilePath) && File.Exists(myFilePath))
                        {
                            using (sr = new StreamReader(myFilePath, myEncoding))
                            {
                                while (sr.ReadLine() != null)
                                {
                                    recordsAffected += 1;
                                }
                                if (myHasHeader)
                                {
                                    recordsAffected -= 1;
                                }
                            }
                        }
                    }
                    catch
                    {
                        recordsAffected = 0;
                    }
                    finally
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }
                    }
                }
                return myRecordsAffected = recordsAffected;
            }
        }

        /// <summary>
        /// Every column is typed string; Columns.Add throws on a repeated name, so two equal header
        /// labels fail here.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable dataTable = new DataTable();
            if (myDocumentSchema != null)
            {
                foreach (ObjectAttribute documentDataField in myDocumentSchema.Detail.Attributes)
                {
                    dataTable.Columns.Add(documentDataField.Name, typeof(string));
                }
            }
            return dataTable;
        }

        public override DataTable GetSchemaTableWithIndex()
        {
            DataTable dataTable = new DataTable();
            if (myDocumentSchema != null) 
            {
                // #INDEX comes first, typed Int64, ahead of the data columns.
                dataTable.Columns.Add("#INDEX", typeof(Int64));
            }
            if (myDocumentSchema != null)
            {
                foreach (ObjectAttribute documentDataField in myDocumentSchema.Detail.Attributes)
                {
                    dataTable.Columns.Add(documentDataField.Name, typeof(string));
                }
            }
            return dataTable;
        }

        public override Int64 GetChars(int aOrdinal, Int64 aDataOffset, char[] someBufferChars, Int32 aBufferOffset, Int32 aLength) 
        {
            throw new NotSupportedException();
        }

        public override Int64 GetBytes(int aOrdinal, Int64 aDataOffset, byte[] someBufferBytes, Int32 aBufferOffset, Int32 aLength)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Parses the row value of a schema field. No matching field gives Guid.Empty.
        /// </summary>
        public override System.Guid GetGuid(int aOrdinal)
        {
            if (myDocumentSchema != null)
            {
                ObjectAttribute oa = myDocumentSchema.GetDataFieldWithIndex(aOrdinal);
                if (oa != null)
                {
                    // The text must be in a form the Guid constructor accepts, or it throws
                    // FormatException.
                    return new System.Guid(this[aOrdinal].ToString());
                }
            }
            return new System.Guid();
        }
        /// <summary>
        /// Returns the schema Index, the same ordinal this[int] takes; -1 when no field has the
        /// name.
        /// </summary>
        public override int GetOrdinal(string aName)
        {
            int oi = -1;
            if (myDocumentSchema != null)
            {
                ObjectAttribute field = myDocumentSchema.GetDataFieldWithName(aName);
                if (field != null)
                {
                    oi = field.Index;
                }
            }
            return oi;
        }
        public override string GetName(int aOrdinal)
        {
            string name = null;
            if (myDocumentSchema != null)
            {
                if (myDocumentSchema.GetDataFieldWithIndex(aOrdinal) != null)
                {
                    name = myDocumentSchema.GetDataFieldWithIndex(aOrdinal).Name;
                }
            }
            return name;
        }
        public override System.Type GetFieldType(int aOrdinal)
        {
            System.Type type = null;
            if (myDocumentSchema != null)
            {
                if (myDocumentSchema.GetDataFieldWithIndex(aOrdinal) != null)
                {
                    // Every column is typed as string, as in GetSchemaTable.
                    type = typeof(string);
                }
            }
            return type;
        }
        public override string GetDataTypeName(int aOrdinal)
        {
            string name = null;
            System.Type type = this.GetFieldType(aOrdinal);
            if (type != null)
            {
                // Gives System.String for any known column, the full name of typeof(string).
                name = type.ToString();
            }
            return name;
        }

    }
}
