/*
 * Reads, writes and inspects delimited plain-text table files held in a repository. LoadDocument
 * opens a reader only for the matching format name, and LoadDocumentDataTable copies that reader's
 * rows into the table it returns as schema. CreateDocument appends a header line from the schema's
 * attribute titles and PopulateDocument appends one line per data-reader row, both resolving
 * delimiters and encoding the same way; the three-argument CreateDocument runs them in that order.
 * DetectSettingsDefinition guesses encoding and delimiters from the first two lines, and
 * DetectFileExtension picks .csv or .txt from the field delimiter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Data.Common;

using raldelio;

using garbeRen;
using pbl_bizLibEcm_blb;
using pbl_bizLibEcm_blb.classes.documents.files;

using raldelio.data.repository;
using raldelio.data.information;
using raldelio.data.configuration;
using raldelio.data.objects;


using garbeRen.informationKinds.settings;

using garbeRen.informationKinds.schemas;

using raldelio.system.tracking;
using raldelio.system.script;

using raldelio.data.strings;

namespace garbeRen.classes.documents.handlers
{
    /// <summary>
    /// Holds no state; each method reads the repository file's configuration again when called.
    /// </summary>
    public static class TableDocumentHandler_PlainTextDelimited
    {
        //load
        public static DocumentReader LoadDocument(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog, int aLineMaxNumber = -1)
        {
            DocumentReader documentReader = null;

            // A null file or configuration, or a different format name, gives null; the name
            // comparison ignores case.
            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration != null)
                {
                    if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_plaintextdelimited")
                    {
                        // The line limit is handed to the reader as its row limit.
                        documentReader = new DocumentReader_PlainTextDelimited(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
                    }
                }
            }

            return documentReader;
        }
        public static DataTable LoadDocumentDataTable(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog, int aLineMaxNumber = -1)
        {
            DataTable dataTable = null;

            // Going through LoadDocument means a file of another format gives a null table rather
            // than an empty one.
            DbDataReader dataReader = LoadDocument(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
            if (dataReader != null)
            {
                // The reader's schema table becomes the result: its columns stand for the
                // document's fields, as GetFieldNames also reads them, and each Read adds one row
                // copied by ordinal.
                dataTable = dataReader.GetSchemaTable();
                while (dataReader.Read())
                {
                    DataRow dataRow = dataTable.NewRow();
                    for (int index = 0; index < dataReader.FieldCount; index++)
                    {
                        dataRow[index] = dataReader[index];
                    }
                    dataTable.Rows.Add(dataRow);
                }
                // Closed here because the reader was created here; callers only receive the table.
                dataReader.Close();
            }

            return dataTable;
        }
        //create
        public static TaskLog CreateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail)
        {
            // A fresh log is returned even when nothing is written; a null file, configuration or
            // schema, or a schema of another kind, gives an empty log and no header.
            TaskLog taskLog = new TaskLog();
            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration != null)
                {
                    // Defaults apply only when the file has no settings object of the plain-text
                    // delimited kind; when it has one, all three values come from it, even ones
                    // that come back null.
                    string fieldDelimiter = "tab";
                    string textDelimiter = "\"";
                    string encoding = "UTF8";   //default

                    if (aRepositoryFile.Configuration.SettingsDefinitionReference != null && aRepositoryFile.Configuration.SettingsDefinitionReference.Object != null)  //provide specific document settings                  
                    {
                        if (aRepositoryFile.Configuration.SettingsDefinitionReference.Object is garbeRen.informationKinds.settings.FormatSettings_File_PlainTextDelimited)
                        {
                            fieldDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("fieldDelimiter");
                            textDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("textDelimiter");
                            encoding = aRepositoryFile.Configuration.GetSettingsObjectStringValue("encoding");
                        }
                    }
                    //convert shortnotation
                    fieldDelimiter = (fieldDelimiter != null && fieldDelimiter.ToLower() == "tab" ? "\t" : fieldDelimiter);
                    // The word none, in any case, turns off text delimiting, so fields are written
                    // bare and nothing is doubled.
                    textDelimiter = (textDelimiter != null && textDelimiter.ToLower() == "none" ? "" : textDelimiter);

                    // PopulateDocument resolves the encoding the same way, so header and rows
                    // share it as long as the settings do not change between the calls.
                    Encoding textEncoding = EncodingHandler.GetEncoding(encoding);

                    // Without an object detail every title label is read with the filter "*".
                    // Otherwise the filter is the detail's schemaVariantId value, which can select
                    // a variant label; a title without that variant gives its "*" label.
                    string attributeFilter = "*";
                    if (aDocumentObjectDetail != null)
                    {
                        attributeFilter = aDocumentObjectDetail.GetAttributeStringValue("schemaVariantId", DataExpressionKind.Literal, null, null);
                    }

                    if (aRepositoryFile.Configuration.SchemaDefinitionReference != null && aRepositoryFile.Configuration.SchemaDefinitionReference.Object != null)
                    {
                        if (aRepositoryFile.Configuration.SchemaDefinitionReference.Object is garbeRen.informationKinds.schemas.DocumentSchema_TextTable)
                        {
                            garbeRen.informationKinds.schemas.DocumentSchema_TextTable documentSchema = (DocumentSchema_TextTable)aRepositoryFile.Configuration.SchemaDefinitionReference.Object;
                            StreamWriter streamWriter = null;
                            try
                            {
                                // Append mode keeps any existing content and adds the header after
                                // it, so the header is the first line only when the file is new or
                                // empty.
                                streamWriter = new StreamWriter(aRepositoryFile.GetPath(), true, textEncoding);
                                string line = "";
                                int count = 0;
                                foreach (ObjectAttribute attribute in documentSchema.Detail.Attributes)
                                {
                                    // Attributes whose script is %skip(), ignoring case and
                                    // surrounding spaces, get no column; PopulateDocument applies
                                    // the same test, so header and row columns stay aligned.
                                    // Example: attributes A, B (skipped) and C with tab and double
                                    // quote give "A", a tab, then "C".
                                    if (attribute.Script == null || attribute.Script.ToLower().Trim() != "%skip()")
                                    {
                                        // The field delimiter goes before every column but the
                                        // first, counted over written columns only, so a skipped
                                        // first attribute leaves no leading delimiter.
                                        if (count > 0)
                                        {
                                            line = line + fieldDelimiter;
                                        }
                                        line = line + textDelimiter;
                                        string attributeValue = attribute.Title.GetLabel(attributeFilter, "*");
                                        // Embedded text delimiters are doubled, so with a double
                                        // quote as delimiter, a"b is written as "a""b". Without
                                        // one, nothing is doubled.
                                        attributeValue = textDelimiter == "" ? attributeValue : attributeValue.Replace(textDelimiter, textDelimiter + textDelimiter);
                                        line = line + attributeValue;
                                        line = line + textDelimiter;
                                        count = count + 1;
                                    }
                                }
                                // The whole header is built in memory and written as a single
                                // line.
                                streamWriter.WriteLine(line);
                            }
                            catch (Exception exception)
                            {
                                // Failures when opening or writing are logged with high
                                // criticality instead of thrown; the finally block still closes
                                // the writer.
                                taskLog.AddTaskException(exception, TaskResult.TaskResultCriticality.High, "");
                            }
                            finally
                            {
                                if (streamWriter != null)
                                {
                                    streamWriter.Close();
                                }
                            }
                        }
                    }
                }
            }
            return taskLog;
        }
        public static TaskLog CreateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
        {
            TaskLog taskLog = new TaskLog();

            // The header's results are merged into this log, and rows are appended only when it
            // holds no errors or exceptions, so a failed header gets no data lines after it.
            taskLog.AddTaskResults(CreateDocument(aRepositoryFile, aDocumentObjectDetail));
            if (taskLog.HasTaskErrorsOrExceptions() == false)
            {
                taskLog.AddTaskResults(PopulateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
            }

            return taskLog;
        }
        public static TaskLog PopulateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
        {
            TaskLog taskLog = new TaskLog();
            // Needs a data reader as well as a file, configuration and text-table schema; if any
            // is missing, nothing is written and the log is empty.
            if (aDbDataReader != null)
            {
                if (aRepositoryFile != null)
                {
                    if (aRepositoryFile.Configuration != null)
                    {
                        // Settings are resolved exactly as in CreateDocument, so row lines use the
                        // header's delimiters and encoding.
                        string fieldDelimiter = "tab";
                        string textDelimiter = "\"";
                        string encoding = "UTF8";   //default

                        if (aRepositoryFile.Configuration.SettingsDefinitionReference != null && aRepositoryFile.Configuration.SettingsDefinitionReference.Object != null)  //provide specific document settings                  
                        {
                            if (aRepositoryFile.Configuration.SettingsDefinitionReference.Object is garbeRen.informationKinds.settings.FormatSettings_File_PlainTextDelimited)
                            {
                                fieldDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("fieldDelimiter");
                                textDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("textDelimiter");
                                encoding = aRepositoryFile.Configuration.GetSettingsObjectStringValue("encoding");
                            }
                        }
                        //convert shortnotation
                        fieldDelimiter = (fieldDelimiter != null && fieldDelimiter.ToLower() == "tab" ? "\t" : fieldDelimiter);
                        textDelimiter = (textDelimiter != null && textDelimiter.ToLower() == "none" ? "" : textDelimiter);

                        Encoding textEncoding = EncodingHandler.GetEncoding(encoding);

                        if (aRepositoryFile.Configuration.SchemaDefinitionReference != null && aRepositoryFile.Configuration.SchemaDefinitionReference.Object != null)
                        {
                            if (aRepositoryFile.Configuration.SchemaDefinitionReference.Object is garbeRen.informationKinds.schemas.DocumentSchema_TextTable)
                            {
                                garbeRen.informationKinds.schemas.DocumentSchema_TextTable documentSchema = (garbeRen.informationKinds.schemas.DocumentSchema_TextTable)aRepositoryFile.Configuration.GetSchemaObject();

                                StreamWriter streamWriter = null;
                                try
                                {
                                    // Opens in append mode, so when called after CreateDocument
                                    // the rows follow the header just written.
                                    streamWriter = new StreamWriter(aRepositoryFile.GetPath(), true, textEncoding);
                                    // Consumes the reader from its current position to the end,
                                    // one line per row; the reader is not closed here, so the
                                    // caller still owns it.
                                    while (aDbDataReader.Read())
                                    {
                                        string line = "";
                                        int count = 0;
                                        foreach (ObjectAttribute attribute in documentSchema.Detail.Attributes)
                                        {
                                            if (attribute.Script == null || attribute.Script.ToLower().Trim() != "%skip()")
                                            {
                                                if (count > 0)
                                                {
                                                    line = line + fieldDelimiter;
                                                }
                                                line = line + textDelimiter;

                                                // Values are looked up by the attribute's unique
                                                // name rather than by position, so the reader's
                                                // column order does not matter.
                                                string attributeName = attribute.UniqueName;
                                                string attributeValue = "";
                                                // DBNull becomes an empty field; any other value is
                                                // written through ToString, which for numbers and
                                                // dates follows the current culture.
                                                if (aDbDataReader[attributeName] == DBNull.Value)
                                                {
                                                    attributeValue = "";
                                                }
                                                else
                                                {
                                                    attributeValue = aDbDataReader[attributeName].ToString();
                                                }

                                                // Same doubling as in the header, so a quote inside
                                                // a value cannot end the field early.
                                                attributeValue = textDelimiter == "" ? attributeValue : attributeValue.Replace(textDelimiter, textDelimiter + textDelimiter);
                                                line = line + attributeValue;
                                                line = line + textDelimiter;
                                                count = count + 1;
                                            }
                                        }
                                        streamWriter.WriteLine(line);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // An exception ends the loop; lines already written stay in
                                    // the file, since it is appended to and closed in finally.
                                    taskLog.AddTaskException(exception, TaskResult.TaskResultCriticality.High, "");
                                }
                                finally
                                {
                                    if (streamWriter != null)
                                    {
                                        streamWriter.Close();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return taskLog;
        }

        //information
        public static List<string> GetFieldNames(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog)
        {
            List<string> fieldNames = new List<string>();

            if (aRepositoryFile != null)
            {
                // The reader works on a clone made by Clone rather than on the caller's object.
                RepositoryFile wipRepositoryFile = (RepositoryFile)aRepositoryFile.Clone();
                // No row limit is passed, so the reader's default applies; only its schema is used
                // below.
                DocumentReader_PlainTextDelimited documentReader = new DocumentReader_PlainTextDelimited(wipRepositoryFile, ref aTaskLog);
                DataTable schemaTable = documentReader.GetSchemaTable();
                if (schemaTable != null)
                {
                    // Field names are the schema table's column names in column order; a null
                    // schema gives an empty list.
                    foreach (DataColumn dataColumn in schemaTable.Columns)
                    {
                        fieldNames.Add(dataColumn.ColumnName);
                    }
                }
                // Closed right away because only the column names are needed.
                documentReader.Close();   //close file
            }

            return fieldNames;
        }

        public static FormatSettings_File_PlainTextDelimited DetectSettingsDefinition(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog)
        {
            // A settings object is always returned; for a null file it comes back as constructed.
            FormatSettings_File_PlainTextDelimited settingsDefinition = new FormatSettings_File_PlainTextDelimited();

            if (aRepositoryFile != null)
            {
                string line0 = "";
                string line1 = "";

                //detect file encoding
                Encoding fileEncoding = null;
                try
                {
                    // Any failure in detection is swallowed by the empty catch; an encoding other
                    // than the five listed leaves Encoding as constructed but is still used to
                    // read the lines.
                    fileEncoding = TextFileEncodingDetector.DetectTextFileEncoding(aRepositoryFile.GetPath());
                    if (fileEncoding == Encoding.UTF7)
                    {
                        settingsDefinition.Encoding = "UTF7";
                    }
                    else if (fileEncoding == Encoding.UTF8)
                    {
                        settingsDefinition.Encoding = "UTF8";
                    }
                    else if (fileEncoding == Encoding.Unicode)
                    {
                        settingsDefinition.Encoding = "Unicode";
                    }
                    else if (fileEncoding == Encoding.BigEndianUnicode)
                    {
                        settingsDefinition.Encoding = "BigEndianUnicode";
                    }
                    else if (fileEncoding == Encoding.UTF32)
                    {
                        settingsDefinition.Encoding = "UTF32";
                    }
                }
                catch { }
                // With no detected encoding, including after an exception, Encoding.Default is
                // used and recorded as ANSI.
                if (fileEncoding == null)
                {
                    fileEncoding = Encoding.Default;
                    settingsDefinition.Encoding = "ANSI";
                }

                //read file
                StreamReader streamReader = null;
                try
                {
                    // Only the first two lines are read; a line is null when the file has fewer
                    // lines, and both stay empty strings if the file cannot be opened.
                    using (streamReader = new StreamReader(aRepositoryFile.GetPath(), fileEncoding))
                    {
                        line0 = streamReader.ReadLine();
                        line1 = streamReader.ReadLine();
                    }
                }
                catch { }
                finally
                {
                    if (streamReader != null)
                    {
                        streamReader.Close();
                    }
                }

                //detect text delimiter
                settingsDefinition.TextDelimiter = "none";
                // Candidates are tried in order, double quote then single quote; one is chosen
                // when its count is even in both lines and nonzero in at least one. Example:
                // header "a";"b" and row "1";"2" each hold four double quotes, so the double quote
                // wins.
                List<char> encapsulationDefinitionList = new List<char>() { '\"', '\'' };
                foreach (char encapsulationDefinition in encapsulationDefinitionList)
                {
                    int encapsulationDefinitionCount0 = StringHelper.CountOccurencesOfChar(line0, encapsulationDefinition);
                    int encapsulationDefinitionCount1 = StringHelper.CountOccurencesOfChar(line1, encapsulationDefinition);

                    if (((encapsulationDefinitionCount0 % 2) == 0) && ((encapsulationDefinitionCount1 % 2) == 0) && ((encapsulationDefinitionCount0 != 0) || (encapsulationDefinitionCount1 != 0)))
                    {
                        settingsDefinition.TextDelimiter = encapsulationDefinition.ToString();
                        break;
                    }
                }
                //detect field delimiter: first try (force double encapsulation)
                settingsDefinition.FieldDelimiter = "none";
                // With a text delimiter, the character right after the second delimiter in the
                // second line is taken, as a closed first field is followed by the field
                // delimiter. Example: in "1";"2" the delimiters sit at 0 and 2, so index 3 gives
                // ';'.
                if (settingsDefinition.TextDelimiter != "none")
                {
                    int encapsulationIndex0 = StringHelper.GetIndexOfNextString(line1, settingsDefinition.TextDelimiter, 0);
                    int encapsulationIndex1 = StringHelper.GetIndexOfNextString(line1, settingsDefinition.TextDelimiter, encapsulationIndex0 + 1);

                    // Nothing is taken when no second delimiter is found (-1) or it is the line's
                    // last character.
                    if ((encapsulationIndex1 > -1) && (encapsulationIndex1 < (line1.Length - 1)))
                    {
                        // Stored as the raw character, so a tab found here stays a tab character
                        // rather than the word tab; the settings readers in this file accept both,
                        // since only the word is converted.
                        settingsDefinition.FieldDelimiter = line1[encapsulationIndex1 + 1].ToString();
                    }
                }
                //detect field delimiter: second try
                if ((settingsDefinition.FieldDelimiter == "none") || (settingsDefinition.FieldDelimiter == settingsDefinition.TextDelimiter))
                {
                    List<char> fieldDefinitionList = new List<char>() { '\t', ';', ',', '|' };
                    // A .csv extension, in any case, moves semicolon and comma to the front of the
                    // candidate list.
                    if (Path.GetExtension(aRepositoryFile.Path).ToLower() == ".csv")
                    {
                        fieldDefinitionList = new List<char>() { ';', ',', '\t', '|' };     //semicolon and comma preferred
                    }
                    foreach (char fieldDefinition in fieldDefinitionList)
                    {
                        int fieldDefinitionCount0 = StringHelper.CountOccurencesOfChar(line0, fieldDefinition);
                        int fieldDefinitionCount1 = StringHelper.CountOccurencesOfChar(line1, fieldDefinition);

                        // A candidate is chosen when it occurs in the first line and equally often
                        // in the second. Example: header a;b;c and row 1;2;3 each hold two
                        // semicolons, so ';' is chosen.
                        if ((fieldDefinitionCount0 > 0) && (fieldDefinitionCount0 == fieldDefinitionCount1))
                        {
                            settingsDefinition.FieldDelimiter = fieldDefinition.ToString();
                            if (fieldDefinition == '\t')
                            {
                                settingsDefinition.FieldDelimiter = "tab";  //preferred notation
                            }
                            break;
                        }
                    }
                    //detect field delimiter: third try 
                    if (settingsDefinition.FieldDelimiter == "none")
                    {
                        // The last try takes the first candidate that occurs at all in the first
                        // line, ignoring the second; if none occurs, the field delimiter stays
                        // none.
                        int fieldDefinitionCountMin = 0;
                        foreach (char fieldDefinition in fieldDefinitionList)
                        {
                            if (StringHelper.CountOccurencesOfChar(line0, fieldDefinition) > fieldDefinitionCountMin)
                            {
                                settingsDefinition.FieldDelimiter = fieldDefinition.ToString();
                                if (fieldDefinition == '\t')
                                {
                                    settingsDefinition.FieldDelimiter = "tab";  //preferred notation
                                }
                                break;
                            }
                        }
                    }
                }
                // A header line is assumed without checking the content.
                settingsDefinition.HasHeader = true;    //best guess
            }
            return settingsDefinition;
        }

        public static string DetectFileExtension(RepositoryFile aRepositoryFile)
        {
            // Files of another format, and delimiters other than comma and semicolon, including
            // tab, give .txt.
            string fileExtension = ".txt";

            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_plaintextdelimited")
                {
                    // A missing setting counts as tab, which leads to .txt.
                    string fieldDelimiter = aRepositoryFile.Configuration.GetSettingsObjectStringValue("fieldDelimiter") ?? "tab";

                    //convert shortnotation
                    fieldDelimiter = (fieldDelimiter != null && fieldDelimiter.ToLower() == "tab" ? "\t" : fieldDelimiter);

                    switch (fieldDelimiter)
                    {
                        case ",":
                        case ";":
                            fileExtension = ".csv";  //Excel default is comma delimited when using save as CSV
                            break;
                    }
                }
            }

            return fileExtension;
        }
    }
}
