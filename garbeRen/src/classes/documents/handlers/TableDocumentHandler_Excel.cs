/*
 * Reads and writes Excel workbooks for repository files whose configuration names the Excel
 * text-table format, and offers helpers for sheet names, header field names and settings
 * detection. Reading goes through DocumentReader_Excel, and LoadDocumentDataTable drains that
 * reader into a DataTable. Writing takes two steps: CreateDocument saves a new workbook whose
 * first row holds the titles of the schema attributes not marked "%skip()", and PopulateDocument
 * reopens that file and writes reader rows from row 2 on, using the same column order. The
 * configuration setting "version" picks the path: "2003" reads through ExcelDataReader's binary
 * reader, "2007" and "2010" go through ClosedXML, and any other value writes and lists nothing.
 * Each write method returns its own TaskLog, and the overload taking a DbDataReader populates only
 * when creation logged no errors or exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.IO;

using ExcelDataReader;
using ClosedXML.Excel;

using cor_bizLibDatabase_blb;
using raldelio.data.information;
using raldelio.data.configuration;
using raldelio.data.objects ;
using raldelio.data.repository;

using raldelio.system.tracking;

using garbeRen.informationKinds.settings ;
using garbeRen.informationKinds.schemas ;

namespace garbeRen.classes.documents.handlers
{
    /// <summary>
    /// Static helpers with no fields, so no state is shared between calls; every method works from
    /// the RepositoryFile and its Configuration.
    /// </summary>
    public static class TableDocumentHandler_Excel
    {

        /// <summary>
        /// Returns an Excel reader only for files whose format unique name matches the Excel
        /// text-table name; a null file, a null configuration or any other format gives null.
        /// aLineMaxNumber is passed unchanged to the reader, and the log is passed by ref so the
        /// reader records into the caller's log.
        /// </summary>
        public static DocumentReader LoadDocument(RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog, int aLineMaxNumber = -1)
        {
            DocumentReader result = null;

            if (aRepositoryFile != null)
            {
                if(aRepositoryFile.Configuration != null)
                {
                    // Lowercasing makes the match case-insensitive; the format name must be
                    // non-null here, since ToLower is called on it.
                    if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_excel")
                    {
                        result = new DocumentReader_Excel(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null whenever LoadDocument does; otherwise every row the reader yields is copied
        /// into the returned table.
        /// </summary>
        public static DataTable LoadDocumentDataTable(RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog, int aLineMaxNumber = -1)
        {
            DataTable result = null;

            DocumentReader lReader = LoadDocument(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
            if (lReader != null)
            {
                // The assignment relies on DocumentReader being usable as a DbDataReader, so the
                // standard Read, FieldCount and indexer members drive the copy below.
                DbDataReader lDataReader = lReader;
                if (lDataReader != null)
                {
                    // The table returned by GetSchemaTable is used as the result itself, and
                    // values are copied by ordinal, so the code depends on it having one column
                    // per reader field in the same order.
                    result = lDataReader.GetSchemaTable();

                    // load data's
                    while (lDataReader.Read())
                    {
                        // Each reader row becomes one new row filled field by field and then
                        // added; FieldCount is read again for every row.
                        DataRow lNewRow = result.NewRow();
                        for (int i = 0; i < lDataReader.FieldCount; i++)
                        {
                            lNewRow[i] = lDataReader[i];
                        }
                        result.Rows.Add(lNewRow);
                    }
                    // close the datareader
                    lDataReader.Close();
                }
            }


            return result;
        }

        /// <summary>
        /// Builds a fresh workbook with one sheet named by the "SheetName" setting, writes the
        /// header row and saves it to GetPath(). The result log stays empty when the file,
        /// configuration or Excel format settings are null, and then nothing is written. The
        /// settings object is used only as this gate; its values are not read.
        /// </summary>
        public static raldelio.system.tracking.TaskLog CreateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail)
        {
            raldelio.system.tracking.TaskLog result = new raldelio.system.tracking.TaskLog();

            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration != null)
                {
                    // get the settings ...
                    FormatSettings_File_Excel lFormatSettings_Excel = FormatSettings_File_Excel.FromInformationCarrier(aRepositoryFile) ;
                    if (lFormatSettings_Excel != null)
                    {
                        // Only "2003", "2007" and "2010" lead to a workbook; all three create a
                        // ClosedXML workbook in the same way.
                        string lVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue( "version");

                        string lSheetName = aRepositoryFile.Configuration.GetSettingsObjectStringValue("SheetName");

                        // default path ...
                        string lOutputFilePath = "";

                        // create a blank workbook
                        XLWorkbook lWorkbook_Xl = null;

                        // the target worksheet
                        IXLWorksheet lWorksheet_Excel = null;

                        // An unknown version leaves both workbook and sheet null, so no header is
                        // written, nothing is saved and the log stays empty.
                        switch (lVersion)
                        {
                            case "2003":
                            case "2007":
                            case "2010":
                            // case Excel ...
                            {
                                if (File.Exists(lOutputFilePath))
                                    File.Delete(lOutputFilePath);
                                // SaveAs at the end writes to this path, replacing a file that is
                                // already there.
                                lOutputFilePath = aRepositoryFile.GetPath();

                                // create a blank workbook
                                lWorkbook_Xl = new XLWorkbook();

                                // This call sits outside the try below, so an exception thrown
                                // while adding the sheet reaches the caller instead of the task
                                // log.
                                lWorksheet_Excel = lWorkbook_Xl.Worksheets.Add(lSheetName);
                                break;
                            }
                            default:
                            {
                                break ;
                            }
                        }
                        if (lWorksheet_Excel != null)
                        {
                            // "*" stays the variant id when no document object detail is given;
                            // otherwise the detail's "schemaVariantId" attribute replaces it.
                            string lSchemaVariantId = "*";
                            if (aDocumentObjectDetail != null)
                            {
                                lSchemaVariantId = aDocumentObjectDetail.GetAttributeStringValue(
                                    "schemaVariantId",
                                    raldelio.system.script.DataExpressionKind.Literal);
                            }

                            // The header row is written only when the schema reference holds a
                            // DocumentSchema_TextTable; otherwise an empty sheet is saved.
                            if (aRepositoryFile.Configuration.SchemaDefinitionReference != null
                                && (aRepositoryFile.Configuration.SchemaDefinitionReference.Object is DocumentSchema_TextTable))
                            {
                                DocumentSchema_TextTable lCsvSchema = (DocumentSchema_TextTable)aRepositoryFile.Configuration.SchemaDefinitionReference.Object;
                                try
                                {
                                    // ClosedXML cells are 1-based, so the header starts at row 1,
                                    // column 1 (cell A1).
                                    int lExcelTableLineIndex = 1 ;
                                    int lExcelTableColumnIndex = 1;

                                    foreach (ObjectAttribute lSchemaAttribute in lCsvSchema.Detail.Attributes)
                                    {
                                        // have to skip it
                                        if (lSchemaAttribute.Script != null && lSchemaAttribute.Script.ToLower().Trim() == "%skip()")
                                        { }
                                        // have not to skip it
                                        else
                                        {
                                            // The title label is picked by the schema variant id;
                                            // "*" is used when no document object detail is given
                                            // or the title has no label for that variant.
                                            string lSchemaAttributeTitle = lSchemaAttribute.Title.GetLabel(lSchemaVariantId, "*");

                                            // A null title is written as an empty cell, and the
                                            // column still advances so later titles keep their
                                            // positions.
                                            if(lWorksheet_Excel != null)
                                                lWorksheet_Excel.Cell(lExcelTableLineIndex, lExcelTableColumnIndex).Value = ( lSchemaAttributeTitle != null ? lSchemaAttributeTitle : "");
                                            
                                            lExcelTableColumnIndex++;
                                        }
                                    }
                                }
                                catch (Exception lException)
                                {
                                    // The exception is logged with High criticality; the workbook
                                    // is still saved afterwards with whatever headers were written
                                    // before the failure.
                                    result.AddTaskException(lException, raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "" );
                                }
                            }
                        }

                        // Save the Excel Workbook
                        if(lWorkbook_Xl != null)
                            lWorkbook_Xl.SaveAs(lOutputFilePath);

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the file and then fills it from aDbDataReader; the returned log merges the
        /// results of both steps.
        /// </summary>
        public static raldelio.system.tracking.TaskLog CreateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
        {
            raldelio.system.tracking.TaskLog result = new raldelio.system.tracking.TaskLog();
            
            // creation of the output file ...
            result.AddTaskResults(CreateDocument(aRepositoryFile, aDocumentObjectDetail));

            // ... if no error, populate the file with data
            if (!result.HasTaskErrorsOrExceptions())
            {
                // The same DbDataReader is consumed here; this method does not close it.
                result.AddTaskResults(TableDocumentHandler_Excel.PopulateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
            }
            
            return result;
        }

        /// <summary>
        /// Opens the workbook at GetPath(), or starts a new one when no file exists, then finds or
        /// adds the sheet named by the "sheetname" setting and writes one worksheet row per reader
        /// row. It writes no header itself, and for a null reader, file or configuration it returns
        /// an empty log without touching any file.
        /// </summary>
        public static raldelio.system.tracking.TaskLog PopulateDocument(RepositoryFile aRepositoryFile, ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
        {
            raldelio.system.tracking.TaskLog result = new raldelio.system.tracking.TaskLog();

            if (aDbDataReader != null)
            {
                if (aRepositoryFile != null)
                {
                    if (aRepositoryFile.Configuration != null)
                    {
                        // get the settings ...
                        string lVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue("version");

                        // The name must point to the sheet CreateDocument added, so that the rows
                        // land under its header row.
                        string lSheetName = aRepositoryFile.Configuration.GetSettingsObjectStringValue("sheetname");

                        // default path ...
                        string lOutputFilePath = "";

                        // create a blank workbook
                        XLWorkbook lWorkbook_Xl = null;

                        // the target worksheet
                        IXLWorksheet lWorksheet_Excel = null;

                        switch (lVersion)
                        {
                            case "2003":
                            case "2007":
                            case "2010":
                                // case Excel ...
                                {
                                    lOutputFilePath = aRepositoryFile.GetPath();

                                    // if the file to output is found, open it ...
                                    lWorkbook_Xl = null;
                                    // Loading the existing file keeps its header row and any other
                                    // sheets, and SaveAs below writes the workbook back to the
                                    // same path.
                                    if (File.Exists(lOutputFilePath))
                                    {
                                        lWorkbook_Xl = new XLWorkbook(lOutputFilePath);
                                    }
                                    // else, create a new
                                    else
                                    {
                                        // create a blank workbook
                                        lWorkbook_Xl = new XLWorkbook();
                                    }
                                    
                                    lWorksheet_Excel = null;
                                    // When no sheet has this name, the out value stays null and a
                                    // new sheet is added, so a file that was never created still
                                    // gets data starting at row 2.
                                    lWorkbook_Xl.Worksheets.TryGetWorksheet(lSheetName, out lWorksheet_Excel );
                                    if (lWorksheet_Excel == null)
                                    {
                                        lWorksheet_Excel = lWorkbook_Xl.Worksheets.Add(lSheetName);
                                    }
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                        if (lWorksheet_Excel != null)
                        {
                            string lSchemaVariantId = "*";
                            if (aDocumentObjectDetail != null)
                            {
                                lSchemaVariantId = aDocumentObjectDetail.GetAttributeStringValue(
                                    "schemaVariantId",
                                    raldelio.system.script.DataExpressionKind.Literal);
                            }

                            if (aRepositoryFile.Configuration.SchemaDefinitionReference != null
                                && (aRepositoryFile.Configuration.SchemaDefinitionReference.Object is DocumentSchema_TextTable))
                            {
                                // The schema is taken through GetSchemaObject after the type check
                                // on the reference's Object, and the cast assumes both give the
                                // same DocumentSchema_TextTable.
                                DocumentSchema_TextTable lTextTableSchema = (DocumentSchema_TextTable)aRepositoryFile.Configuration.GetSchemaObject();
                                try
                                {
                                    // Data starts at row 2, below the header row that
                                    // CreateDocument writes.
                                    int lExcelTableLineIndex = 2 ; // 1 is for the header's
                                    while (aDbDataReader.Read())
                                    {
                                        // The column restarts at 1 for every reader row, matching
                                        // the header's column order.
                                        int lExcelTableColumnIndex = 1;

                                        foreach (ObjectAttribute lSchemaAttribute in lTextTableSchema.Detail.Attributes)
                                        {
                                            // have to skip it
                                            if (lSchemaAttribute.Script != null && lSchemaAttribute.Script.ToLower().Trim() == "%skip()")
                                            { }
                                            // have not to skip it
                                            else
                                            {
                                                // The reader column is looked up by the attribute's
                                                // UniqueName. A name the reader does not have
                                                // throws; the catch below logs it and ends the loop,
                                                // and the rows already written are still saved.
                                                string lExcelTableColumnName = lSchemaAttribute.UniqueName;
                                                string lExcelTableColumnValue = "";
                                                // DBNull becomes an empty string; every other value
                                                // is converted with ToString before being put into
                                                // the cell.
                                                if (aDbDataReader[lExcelTableColumnName] == DBNull.Value)
                                                {
                                                    lExcelTableColumnValue = "";
                                                }
                                                else
                                                {
                                                    lExcelTableColumnValue = aDbDataReader[lExcelTableColumnName].ToString();
                                                }

                                                // set the value of the worksheet cell
                                                if (lWorksheet_Excel != null)
                                                    lWorksheet_Excel.Cell(lExcelTableLineIndex, lExcelTableColumnIndex).Value = lExcelTableColumnValue;
                                                // goto the next column
                                                lExcelTableColumnIndex++;
                                            }
                                        }

                                        // Each reader row moves down one line: three rows fill
                                        // sheet rows 2, 3 and 4.
                                        lExcelTableLineIndex++;
                                    }
                                }
                                catch (Exception lException)
                                {
                                    // A failure on any row stops the remaining rows; it is logged
                                    // with High criticality, and the save below still runs.
                                    result.AddTaskException(lException, raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "");
                                }
                            }
                        }

                        // Save the Excel Workbook
                        if (lWorkbook_Xl != null)
                            lWorkbook_Xl.SaveAs(lOutputFilePath);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists sheet names in workbook order. A null file or configuration, an unknown version or
        /// a failure gives an empty or partial list. The log is created when null, but no entries
        /// are added to it.
        /// </summary>
        public static List<string> GetSheetNames(RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog)
        {
            List<string> result = new List<string>();

            if (aTaskLog == null)
            {
                aTaskLog = new raldelio.system.tracking.TaskLog();
            }
            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration != null)
                {
                    // get the settings ...
                    string lVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue("version");

                    switch (lVersion)
                    {
                        case "2003":
                            // The file is opened read-only, and the stream is closed in finally
                            // whether or not the read succeeds.
                            FileStream lStream = null;
                            try
                            {
                                lStream = new FileStream(aRepositoryFile.GetPath() , FileMode.Open, FileAccess.Read);
                                IExcelDataReader lExcelReader = ExcelReaderFactory.CreateBinaryReader(lStream);
                                if (lExcelReader != null)
                                {
                                    // Each result of the reader is one sheet, and its Name is
                                    // the sheet name.
                                    do
                                    {
                                        // The do-while adds the current sheet before NextResult
                                        // moves on, so the first sheet is never missed.
                                        result.Add(lExcelReader.Name);
                                    } while (lExcelReader.NextResult());
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (lStream != null)
                                    lStream.Close();
                            }
                            break;
                        case "2007":
                        case "2010":
                            XLWorkbook lWorkbook_Xl = null;
                            try
                            {
                                // ClosedXML opens the file from its path; a failure while opening
                                // or iterating leaves the names gathered so far.
                                lWorkbook_Xl = new XLWorkbook(aRepositoryFile.GetPath());
                                if (lWorkbook_Xl != null)
                                {
                                    foreach (IXLWorksheet lWorksheet_Excel in lWorkbook_Xl.Worksheets)
                                    {
                                        result.Add(lWorksheet_Excel.Name);
                                    }
                                }
                            }
                            catch (Exception lException)
                            {
                                // The exception is only turned into a string; nothing is recorded
                                // in the task log.
                                lException.ToString();
                            }
                            break;
                        default:
                            break;
                    }


                }
            }

            return result;
        }

        /// <summary>
        /// Removes enclosing single quotes first and then one trailing "$". Example: "'My Sheet$'"
        /// becomes "My Sheet$" and then "My Sheet", and "Data$" becomes "Data". Because of this
        /// order, a "$" inside quotes is stripped only after the quotes are removed. A null
        /// argument throws, and a lone "'" both starts and ends with a tick, so its Substring
        /// length of -1 throws.
        /// </summary>
        public static string GetSheetNameInUserFormat(string aExcelSheetName)
        {
            bool lHasEnclosingTicks = (aExcelSheetName.StartsWith("'") && aExcelSheetName.EndsWith("'"));
            if (lHasEnclosingTicks)
            {
                aExcelSheetName = aExcelSheetName.Substring(1, aExcelSheetName.Length - 2);
            }
            if (aExcelSheetName.EndsWith("$"))
            {
                aExcelSheetName = aExcelSheetName.Substring(0, aExcelSheetName.Length - 1);
            }

            return aExcelSheetName;

        }

        /// <summary>
        /// Returns the header names from the first row of the sheet named by the "SheetName"
        /// setting, or an empty list on null input, an unknown version, a missing sheet or any
        /// failure.
        /// </summary>
        public static List<string> GetFieldNames(RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog)
        {
            List<string> result = new List<string>();

            if (aTaskLog == null)
            {
                aTaskLog = new raldelio.system.tracking.TaskLog();
            }
            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration != null)
                {
                    // get the settings ...
                    string lVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue("version");

                    string lSheetName = aRepositoryFile.Configuration.GetSettingsObjectStringValue("SheetName");

                    switch (lVersion)
                    {
                        case "2003":
                            FileStream lStream = null;
                            try
                            {
                                lStream = new FileStream(aRepositoryFile.GetPath(), FileMode.Open, FileAccess.Read);
                                IExcelDataReader lExcelReader = ExcelReaderFactory.CreateBinaryReader(lStream);
                                if (lExcelReader != null)
                                {
                                    do
                                    {
                                        // The sheet is matched by name ignoring case, and only the
                                        // first matching sheet is read.
                                        if (lExcelReader.Name.ToLower() == lSheetName.ToLower())
                                        {
                                            // A matching sheet with no rows ends the search and
                                            // leaves the list empty.
                                            if (!lExcelReader.Read())
                                                break;
                                            else
                                            {
                                                // Convert.ToString turns a null cell into an empty
                                                // string, so every column still yields one entry.
                                                for (int lColumn = 0; lColumn < lExcelReader.FieldCount; lColumn++)
                                                {
                                                    // The first row of the sheet is taken as the header row, one
                                                    // name per column.
                                                    result.Add(Convert.ToString(lExcelReader.GetValue(lColumn)));
                                                }
                                                // The break leaves the do-while, so later sheets are
                                                // not checked once the first match is read.
                                                break;
                                            }
                                        }
                                    } while (lExcelReader.NextResult());
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (lStream != null)
                                    lStream.Close();
                            }
                            break;
                        case "2007":
                        case 
                        "2010":
                            XLWorkbook lWorkbook_Xl = null;
                            try
                            {
                                lWorkbook_Xl = new XLWorkbook(aRepositoryFile.GetPath());
                                if (lWorkbook_Xl != null)
                                {
                                    // Worksheet(name) throws when no sheet has that name, and the
                                    // catch below then leaves the list empty.
                                    IXLWorksheet lWorksheet_Excel = lWorkbook_Xl.Worksheet(lSheetName);
                                    IXLRow lXLRow = lWorksheet_Excel.FirstRowUsed();
                                    // guss if it not the first line ...
                                    while (lXLRow.IsEmpty())
                                        lXLRow = lXLRow.RowBelow();
                                    if (lXLRow != null)
                                    {
                                        // The range starts at the row's first cell, column A, and
                                        // not at its first used cell. A header in C1:E1 therefore
                                        // gives the range A1:E1 and five names, with entries for
                                        // the two empty cells A1 and B1.
                                        IXLRange lRangeUsed = lWorksheet_Excel.Range(lXLRow.FirstCell().Address, lXLRow.LastCellUsed().Address);
                                        foreach (IXLCell lXLCell in lRangeUsed.Cells())
                                        {
                                            result.Add(lXLCell.Value.ToString());
                                        }
                                    }
                                }
                            }
                            catch (Exception lException)
                            {
                                lException.ToString();
                            }
                            break;
                        default:
                            break;
                    }


                }
            }

            return result;
        }

        /// <summary>
        /// Returns new settings; a null file leaves them at their defaults. Otherwise ".xls" sets
        /// Version to "2003" and ".xlsx" to "2007", any other extension leaves Version at its
        /// default, and HasHeader is set to true.
        /// </summary>
        public static FormatSettings_File_Excel DetectSettingsDefinition(RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog)
        {
            FormatSettings_File_Excel result = new FormatSettings_File_Excel();

            if (aRepositoryFile != null)
            {
                // get the file extention
                string lFileExtention = "";
                // Path is only tested for null, while the extension is taken from GetPath();
                // lowercasing lets ".XLSX" match too.
                string lFilePath = aRepositoryFile.Path;
                if (lFilePath != null)
                {
                    lFileExtention = Path.GetExtension(aRepositoryFile.GetPath()).ToLower();
                }

                switch (lFileExtention)
                {
                    case ".xls":
                        result.Version = "2003";
                        break;
                    case ".xlsx":
                        result.Version = "2007"; 
                        break;
                }

                // no need to confgiure, as it's the first line ...
                result.HasHeader = true ;
            }


            return result ;
        }

        /// <summary>
        /// Defaults to ".xlsx" and gives ".xls" only when the format is Excel and the version is
        /// "2003". Configuration must be non-null for a non-null file, since it is used without a
        /// check.
        /// </summary>
        public static string DetectFileExtension(RepositoryFile aRepositoryFile)
        {
            string result = ".xlsx";

            if (aRepositoryFile != null)
            {
                if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_excel")
                {
                    string lVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue("version");

                    switch (lVersion)
                    {
                        case "2003":
                            result = ".xls";
                            break ;
                        case "2007":
                            // fall to 2010
                        case "2010":
                            result = ".xlsx";
                            break;
                        default:
                            break;
                    }
                }
            }

            return result;
        }
    }
}
