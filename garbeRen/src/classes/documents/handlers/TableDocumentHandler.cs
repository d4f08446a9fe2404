/*
 * Routes table-document operations to a plain-text-delimited handler or an Excel handler, chosen
 * by the lower-cased InformationFormatUniqueName of the file's configuration. The load, create,
 * populate, field-name and extension methods only dispatch and pass their arguments through
 * unchanged. When the file, its configuration or the format match is missing, each method falls
 * back to a neutral result: null, an empty list or an empty TaskLog. CheckDocument also loads the
 * table through the matching handler and compares it with the configured DocumentSchema_TextTable.
 * It then writes a fresh report file in three passes: schema fields absent from the table, table
 * columns absent from the schema, and per-cell value constraint checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using raldelio.data.configuration;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.system.tracking;
using garbeRen.informationKinds.schemas;

namespace garbeRen.classes.documents.handlers
{
	public static class TableDocumentHandler
	{
		/// <summary>
		/// Returns null when the file or its configuration is null, or when the lower-cased format
		/// name matches neither known format. Lower-casing lets configuration names that differ
		/// only in letter case still match. aLineMaxNumber is passed to the handler untouched, so
		/// its meaning, including the default of -1, is set there.
		/// </summary>
		public static DocumentReader LoadDocument(raldelio.data.repository.RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog, int aLineMaxNumber = -1)
		{
			DocumentReader lLocalDocumentReader = null;
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalDocumentReader = TableDocumentHandler_PlainTextDelimited.LoadDocument(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalDocumentReader = TableDocumentHandler_Excel.LoadDocument(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
							break;
					}
				}
			}
			
			return lLocalDocumentReader;
		}
		/// <summary>
		/// Same dispatch as LoadDocument, but asks the handler for a DataTable; the result is null
		/// under the same conditions.
		/// </summary>
		public static DataTable LoadDocumentDataTable(raldelio.data.repository.RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog, int aLineMaxNumber = -1)
		{
			DataTable lLocalDataTable = null;
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalDataTable = TableDocumentHandler_PlainTextDelimited.LoadDocumentDataTable(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalDataTable = TableDocumentHandler_Excel.LoadDocumentDataTable(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
							break;
					}
				}
			}
			
			return lLocalDataTable;
		}
		/// <summary>
		/// Returns null unless the report path, the file and its configuration are all non-null.
		/// Once they are, a summary object is returned even when the format is unknown; in that
		/// case the table stays null and no report is written.
		/// </summary>
		public static CheckReportSummary CheckDocument(string aReportTaskLogPath, raldelio.data.repository.RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog, int aLineMaxNumber = -1)
		{
			CheckReportSummary lLocalReportSummary = null;
			if (aReportTaskLogPath != null)
			{
				if (aRepositoryFile != null)
				{
					if (aRepositoryFile.Configuration != null)
					{
						lLocalReportSummary = new CheckReportSummary();
						
						int lLocalRowNumber = 0;
						int lLocalColumnNumber = 0;
						raldelio.system.tracking.TaskLog lLocalTaskLog = null;
						DataTable lLocalDT = null;
						// Uses the same two format names as the switch-based methods, so a new
						// format must be added here as well as in each switch.
						if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_plaintextdelimited")
						{
							lLocalDT = TableDocumentHandler_PlainTextDelimited.LoadDocumentDataTable(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
						}
						else if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() == "ecm_generic$texttable$file_excel")
						{
							lLocalDT = TableDocumentHandler_Excel.LoadDocumentDataTable(aRepositoryFile, ref aTaskLog, aLineMaxNumber);
						}
						
						if (lLocalDT != null)
						{ // Log file
							DocumentSchema_TextTable lLocalDocumentSchema = aRepositoryFile.Configuration.GetSchemaObject() as DocumentSchema_TextTable;
							// These are the report's attribute columns; results below attach Row
							// and Column detail attributes whose names match the first two.
							List<String> aReportAttributes = new List<string>(){"Row","Column","udx0","udx1"};
							
							// Removing any earlier report first means the saved file reflects only
							// this run's results.
							if (System.IO.File.Exists(aReportTaskLogPath))
							{
								System.IO.File.Delete(aReportTaskLogPath);
							}
							lLocalTaskLog = new raldelio.system.tracking.TaskLog(default(raldelio.system.tracking.TaskLog.LogMode));
							lLocalTaskLog.SetReportAttributes(aReportAttributes);
							lLocalTaskLog.SetLogFile(System.IO.Path.GetDirectoryName(aReportTaskLogPath), System.IO.Path.GetFileName(aReportTaskLogPath), "");
							
							// First pass, schema to table: every schema attribute is counted, but
							// only those with both a name and a constraint statement are looked
							// up. The column counter is the 1-based position in the schema list,
							// so a missing third attribute is reported as Column 3 even if earlier
							// attributes were skipped.
							lLocalRowNumber = lLocalColumnNumber = 0;
							// Check schema Field not found
							foreach(raldelio.data.objects.ObjectAttribute lLocalDocumentSchemaAttribute in lLocalDocumentSchema.Detail.Attributes)
							{
								lLocalColumnNumber += 1;
								if (lLocalDocumentSchemaAttribute.Name != null && lLocalDocumentSchemaAttribute.ValueConstraintStatement != null)
								{
									Boolean lLocalExists = false;
									foreach(DataColumn lLocalDataColumn in lLocalDT.Columns)
									{
										// The match is an exact string compare when the schema is
										// case sensitive, otherwise both sides are upper-cased
										// before comparing.
										if ((lLocalDataColumn.ColumnName != null && lLocalDocumentSchema.IsCaseSensitive && lLocalDataColumn.ColumnName == lLocalDocumentSchemaAttribute.Name) || (!lLocalDocumentSchema.IsCaseSensitive && lLocalDataColumn.ColumnName.ToUpper() == lLocalDocumentSchemaAttribute.Name.ToUpper()))
										{
											lLocalExists = true;
											break;
										}
									}
									raldelio.data.objects.BasicObjectDetail lLocalDetail = new raldelio.data.objects.BasicObjectDetail(){Attributes = new List<raldelio.data.objects.BasicObjectAttribute>(){new raldelio.data.objects.BasicObjectAttribute("Column", lLocalColumnNumber.ToString())}};
									raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity lLocalInformationCriticity = lLocalDocumentSchemaAttribute.ValueConstraintStatement.GetAttributeCriticity("__SchemaFieldNotFound");
									// A missing field is recorded only when its
									// "__SchemaFieldNotFound" criticity is High; other criticities
									// add nothing to the report.
									if (lLocalExists == false && lLocalInformationCriticity == raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity.High)
									{
										lLocalTaskLog.AddTaskResult(new raldelio.system.tracking.TaskResult(){ResultCode = "__SchemaFieldNotFound", Detail = lLocalDetail, Kind = lLocalInformationCriticity == raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity.High ? raldelio.system.tracking.TaskResult.TaskResultKind.Error : raldelio.system.tracking.TaskResult.TaskResultKind.Warning});
									}
								}
							}
							
							// Second pass, table to schema: a column counts as known only if a
							// schema attribute with a constraint statement carries its name.
							// Attributes without a constraint therefore do not cover a column.
							lLocalRowNumber = lLocalColumnNumber = 0;
							// Check field not found 
							foreach(DataColumn lLocalDataColumn in lLocalDT.Columns)
							{
								lLocalColumnNumber += 1;
								Boolean lLocalExists = false;
								foreach(raldelio.data.objects.ObjectAttribute lLocalDocumentSchemaAttribute in lLocalDocumentSchema.Detail.Attributes)
								{
									if (lLocalDocumentSchemaAttribute.ValueConstraintStatement != null && lLocalDataColumn.ColumnName != null && lLocalDocumentSchemaAttribute.Name != null && ((lLocalDocumentSchema.IsCaseSensitive && lLocalDataColumn.ColumnName == lLocalDocumentSchemaAttribute.Name) || (!lLocalDocumentSchema.IsCaseSensitive && lLocalDataColumn.ColumnName.ToUpper() == lLocalDocumentSchemaAttribute.Name.ToUpper())))
									{
										lLocalExists = true;
										break;
									}
								}
								if (lLocalExists == false && lLocalDocumentSchema.NotFoundFieldConstraintCriticity == raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity.High)
								{
									// This result carries no detail, so the report row has no Row
									// or Column value for it.
									lLocalTaskLog.AddTaskResult(new raldelio.system.tracking.TaskResult(){ResultCode = "__FieldNotFound", Kind = lLocalDocumentSchema.NotFoundFieldConstraintCriticity == raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity.High ? raldelio.system.tracking.TaskResult.TaskResultKind.Error : raldelio.system.tracking.TaskResult.TaskResultKind.Warning});
								}
							}
							
							// Third pass: each column with a schema attribute found by name has
							// its cells checked against that attribute's constraint statement.
							lLocalRowNumber = lLocalColumnNumber = 0;
							foreach(DataColumn lLocalDataColumn in lLocalDT.Columns)
							{
								lLocalColumnNumber += 1;
								// The row counter restarts for every column, so both counters are
								// 1-based positions inside the table.
								lLocalRowNumber = 0;
								raldelio.data.objects.ObjectAttribute lLocalDocumentSchemaAttribute = lLocalDocumentSchema.GetDataFieldWithName(lLocalDataColumn.ColumnName);
								if (lLocalDocumentSchemaAttribute != null)
								{
									foreach(DataRow dr in lLocalDT.Rows)
									{
										lLocalRowNumber += 1;
										
										// The cell is read by index rather than through dr, which
										// works because the row counter tracks the loop. For
										// example, the second row of the fourth column reads
										// Rows[1][3] and is reported as Row "2", Column "4". A
										// DBNull cell converts to an empty string.
										String lLocalValue = lLocalDT.Rows[lLocalRowNumber - 1][lLocalColumnNumber - 1].ToString();
										
										raldelio.data.objects.BasicObjectDetail lLocalDetail = new raldelio.data.objects.BasicObjectDetail(){Attributes = new List<raldelio.data.objects.BasicObjectAttribute>(){new raldelio.data.objects.BasicObjectAttribute("Row", lLocalRowNumber.ToString()), new raldelio.data.objects.BasicObjectAttribute("Column", lLocalColumnNumber.ToString())}};
										if (lLocalDocumentSchemaAttribute.ValueConstraintStatement != null)
										{
											// The value is checked with the en-US culture
											// regardless of the machine's culture, so numbers and
											// dates are interpreted the same on every host.
											lLocalTaskLog.AddTaskResults(lLocalDocumentSchemaAttribute.ValueConstraintStatement.CheckValue(lLocalValue, lLocalDocumentSchemaAttribute.ValueType, new System.Globalization.CultureInfo("en-US"), null, lLocalDetail));
										}
									}
								}
							}
							// Writes all collected results to the file set up by SetLogFile above.
							lLocalTaskLog.SaveReport(true);
						}
					}
				}
			}
			return lLocalReportSummary;
		}
		/// <summary>
		/// Holds a text, a code, and error and warning counts. DefaultValue is metadata only and
		/// does not set the fields, which start at 0 as long fields do.
		/// </summary>
		public class CheckReportSummary
		{
			private String lText;
			public String Text
			{
				get
				{
					return this.lText;
				}
				set
				{
					this.lText = value;
				}
			}
			private String lCode;
			public String Code
			{
				get
				{
					return this.lCode;
				}
				set
				{
					this.lCode = value;
				}
			}
			private long lErrorNumber;
			[System.ComponentModel.DefaultValue(0)]
			public long ErrorNumber
			{
				get
				{
					return this.lErrorNumber;
				}
				set
				{
					this.lErrorNumber = value;
				}
			}
			private long lWarningNumber;
			[System.ComponentModel.DefaultValue(0)]
			public long WarningNumber
			{
				get
				{
					return this.lWarningNumber;
				}
				set
				{
					this.lWarningNumber = value;
				}
			}
		}
		/// <summary>
		/// Gathers the handler's results into a new TaskLog. An unknown format, a null file or a
		/// null configuration gives an empty log rather than null, so callers can always read it.
		/// </summary>
		public static raldelio.system.tracking.TaskLog CreateDocument(raldelio.data.repository.RepositoryFile aRepositoryFile, raldelio.data.objects.ObjectDetail aDocumentObjectDetail)
		{
			raldelio.system.tracking.TaskLog lLocalTaskLog = new raldelio.system.tracking.TaskLog();
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_PlainTextDelimited.CreateDocument(aRepositoryFile, aDocumentObjectDetail));
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_Excel.CreateDocument(aRepositoryFile, aDocumentObjectDetail));
							break;
					}
				}
			}
			return lLocalTaskLog;
		}
		/// <summary>
		/// Same as the overload above, but hands the DbDataReader to the chosen handler. Reading
		/// from it and disposing of it are left to that handler and the caller.
		/// </summary>
		public static raldelio.system.tracking.TaskLog CreateDocument(raldelio.data.repository.RepositoryFile aRepositoryFile, raldelio.data.objects.ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
		{
			raldelio.system.tracking.TaskLog lLocalTaskLog = new raldelio.system.tracking.TaskLog();
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_PlainTextDelimited.CreateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_Excel.CreateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
							break;
					}
				}
			}
			return lLocalTaskLog;
		}
		/// <summary>
		/// Dispatches population of an existing document from the reader and wraps the handler's
		/// results in a new TaskLog, with the same empty-log fallback.
		/// </summary>
		public static raldelio.system.tracking.TaskLog PopulateDocument(raldelio.data.repository.RepositoryFile aRepositoryFile, raldelio.data.objects.ObjectDetail aDocumentObjectDetail, DbDataReader aDbDataReader)
		{
			raldelio.system.tracking.TaskLog lLocalTaskLog = new raldelio.system.tracking.TaskLog();
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_PlainTextDelimited.PopulateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalTaskLog.AddTaskResults(TableDocumentHandler_Excel.PopulateDocument(aRepositoryFile, aDocumentObjectDetail, aDbDataReader));
							break;
					}
				}
			}
			return lLocalTaskLog;
		}
		/// <summary>
		/// Starts from an empty list, so an unknown format returns an empty list instead of null. A
		/// matched handler's list replaces it as returned.
		/// </summary>
		public static List<string> GetFieldNames(raldelio.data.repository.RepositoryFile aRepositoryFile, ref raldelio.system.tracking.TaskLog aTaskLog)
		{
			List<string> lLocalFieldNames = new List<string>();
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalFieldNames = TableDocumentHandler_PlainTextDelimited.GetFieldNames(aRepositoryFile, ref aTaskLog);
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalFieldNames = TableDocumentHandler_Excel.GetFieldNames(aRepositoryFile, ref aTaskLog);
							break;
					}
				}
			}
			return lLocalFieldNames;
		}
		/// <summary>
		/// Returns null when no handler matches, unlike GetFieldNames, which returns an empty list.
		/// </summary>
		public static string DetectFileExtension(raldelio.data.repository.RepositoryFile aRepositoryFile)
		{
			string lLocalDetectedFileExtension = null;
			if (aRepositoryFile != null)
			{
				if (aRepositoryFile.Configuration != null)
				{
					switch(aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower())
					{
						case "ecm_generic$texttable$file_plaintextdelimited":
							lLocalDetectedFileExtension = TableDocumentHandler_PlainTextDelimited.DetectFileExtension(aRepositoryFile);
							break;
						case "ecm_generic$texttable$file_excel":
							lLocalDetectedFileExtension = TableDocumentHandler_Excel.DetectFileExtension(aRepositoryFile);
							break;
					}
				}
			}
			return lLocalDetectedFileExtension;
		}
	}
}
