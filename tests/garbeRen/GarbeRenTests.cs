/*
 * Runs the garbeRen business tasks end to end through a BusinessTaskExecutor built from the
 * business libraries in the lib folder beside the test assembly, and tests the helpers those tasks
 * use directly. Shared helpers build the pieces a task needs: a fresh temporary folder, a
 * text-table schema, a RepositoryFile carrying kind, format, settings and schema, and an
 * ObjectAttribute wrapping that file as a task input or output. Tests then execute a task by
 * unique name or as a created instance and check the files it writes. Others call detection,
 * viewer lookup, similarity scoring and cross-reference XML saving and loading without the
 * executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using cor_bizLibDatabase_blb.connectionKinds;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data.context;
using garbeRen.classes.crossReferences;
using garbeRen.classes.crossReferences.algorithms;
using garbeRen.classes.crossReferences.results;
using garbeRen.classes.crossReferences.rules;
using garbeRen.classes.documents.handlers;
using garbeRen.informationKinds.schemas;
using garbeRen.informationKinds.settings;
using Ecm_CopyFileTask = garbeRen.tasks.Ecm_CopyFile;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using raldelio.business.libraries;
using raldelio.data.configuration;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.settings;
using raldelio.system.assembly;
using raldelio.system.script;
using raldelio.system.tracking;
using TaskExecutionStatus = raldelio.system.tasks.Task.TaskExecutionStatus;
using Xunit;

namespace Tests.garbeRen
{
	public class GarbeRenTests
	{
		/// <summary>
		/// Format unique names are the kind name "ECM_Generic$TextTable" followed by "$" and the
		/// format, the shape the detection test checks for detected settings.
		/// </summary>
		private const string DelimitedFormat = "ECM_Generic$TextTable$File_PlainTextDelimited";
		private const string ExcelFormat = "ECM_Generic$TextTable$File_Excel";

		/// <summary>
		/// Each call makes a new GUID-named folder under backend_tests in the temp path, so tests
		/// and loop passes don't share files.
		/// </summary>
		private static string NewFolder()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		/// <summary>The universe as the engine builds it: the libraries of the lib folder, 006's among them.</summary>
		private static BusinessTaskExecutor NewExecutor(out RuntimeBusinessUniverse aUniverse)
		{
			// The universe must be loaded before the data context, script interpreter and executor
			// are built on it. The assertion makes a library load failure show up here rather than
			// later as an unknown task.
			aUniverse = new RuntimeBusinessUniverse();
			Assert.False(aUniverse.LoadBusinessLibraries(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib")).HasTaskErrorsOrExceptions());
			RuntimeDataContext lDataContext = new RuntimeDataContext(aUniverse);
			ScriptInterpreter lScriptInterpreter = new ScriptInterpreter(aUniverse, lDataContext);
			return new BusinessTaskExecutor(lScriptInterpreter, new DynamicDbConnectionManager(lScriptInterpreter), aUniverse, lDataContext);
		}

		/// <summary>A text-table schema; "Code" must hold integers, every field is required in the file.</summary>
		private static DocumentSchema_TextTable NewSchema(params string[] someNames)
		{
			// Missing fields are rated High at schema level; together with the per-field
			// constraints below, this makes schema problems errors in the check report.
			DocumentSchema_TextTable lSchema = new DocumentSchema_TextTable() { NotFoundFieldConstraintCriticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High };
			lSchema.Repair();
			foreach (string lName in someNames)
			{
				// Only a field named "Code" is typed Integer, so the integer check applies to it
				// alone. The title equals the name, which lets fields be found by label.
				ObjectAttribute lField = new ObjectAttribute(lName, lName == "Code" ? ObjectAttributeValueType.Integer : ObjectAttributeValueType.Text);
				lField.Title.SetValue(lName);
				lField.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement();
				// Every field gets the not-found constraint; "Code" also gets the integer
				// constraint that yields the "__ValueType_Integer" lines of the check report.
				lField.ValueConstraintStatement.Attributes.Add(new ObjectAttribute("__SchemaFieldNotFound", true, ObjectAttributeValueType.Boolean) { Criticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High });
				if (lName == "Code")
				{
					lField.ValueConstraintStatement.Attributes.Add(new ObjectAttribute("__ValueType_Integer", true, ObjectAttributeValueType.Boolean) { Criticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High });
				}
				lSchema.Detail.Attributes.Add(lField);
			}
			// Runs once all fields are in. The ETL test shows destination columns written in the
			// order given to NewSchema, e.g. ("Name", "Code") gives Name;Code.
			lSchema.UpdateFieldIndexes();
			return lSchema;
		}

		private static RepositoryFile NewFile(string aPath, string aFormat, object aSettings, DocumentSchema_TextTable aSchema)
		{
			// The kind is always the text table. Settings and schema are handed over as objects in
			// their references, and a null schema is allowed, as the source files of the
			// comparison and ETL tests use.
			return new RepositoryFile(aPath)
			{
				Configuration = new InformationConfigurationStatement()
				{
					InformationKindUniqueName = "ECM_Generic$TextTable",
					InformationFormatUniqueName = aFormat,
					SettingsDefinitionReference = new InformationReference() { Object = aSettings },
					SchemaDefinitionReference = new InformationReference() { Object = aSchema }
				}
			};
		}

		private static RepositoryFile NewDelimitedFile(string aPath, DocumentSchema_TextTable aSchema)
		{
			// UTF8 with ";" between fields. TextDelimiter is left unset, and the ETL test expects
			// such output to wrap each field in double quotes.
			return NewFile(aPath, DelimitedFormat, new FormatSettings_File_PlainTextDelimited() { Encoding = "UTF8", FieldDelimiter = ";" }, aSchema);
		}

		private static RepositoryFile NewExcelFile(string aPath, DocumentSchema_TextTable aSchema)
		{
			// Reads and writes the sheet named "Data" with a header row. In the check test
			// WriteWorkbook puts another sheet before it, so the sheet is chosen by this name and
			// not by position.
			return NewFile(aPath, ExcelFormat, new FormatSettings_File_Excel() { Version = "2007", SheetName = "Data", HasHeader = true }, aSchema);
		}

		/// <summary>A task input or output that carries a file, as a project hands it to the engine.</summary>
		private static ObjectAttribute FileAttribute(string aName, RepositoryFile aFile)
		{
			// The attribute takes the file's own configuration object, so kind, format, settings
			// and schema are seen the same way from the attribute and from the file.
			ObjectAttribute lAttribute = new ObjectAttribute(aName, ObjectAttributeValueType.Object) { InformationCarrierKind = InformationCarrier.InformationCarrierKind.RepositoryFile, Configuration = aFile.Configuration };
			lAttribute.SetValue(aFile);
			return lAttribute;
		}

		/// <summary>
		/// Each array is one sheet: its first element is the sheet name and each later element a
		/// row whose cells are split on ";". Element i goes to worksheet row i and cell j to column
		/// j + 1, e.g. {"Data", "Code;Name", "1;Alpha"} puts Code in A1 and Alpha in B2.
		/// </summary>
		private static void WriteWorkbook(string aPath, params string[][] someSheets)
		{
			using (XLWorkbook lWorkbook = new XLWorkbook())
			{
				foreach (string[] lSheet in someSheets)
				{
					IXLWorksheet lWorksheet = lWorkbook.Worksheets.Add(lSheet[0]);
					for (int i = 1; i < lSheet.Length; i++)
					{
						string[] lCells = lSheet[i].Split(';');
						for (int j = 0; j < lCells.Length; j++)
						{
							lWorksheet.Cell(i, j + 1).Value = lCells[j];
						}
					}
				}
				lWorkbook.SaveAs(aPath);
			}
		}

		/// <summary>The report's lines after its header, as "kind code row column".</summary>
		private static List<string> ReadCheckReport(string aPath)
		{
			// Skips the header line, keeps the first four tab-separated fields with their double
			// quotes trimmed, and joins them by spaces. A line with empty row and column fields
			// becomes "E __FieldNotFound" followed by two spaces, as the check test expects.
			return File.ReadAllLines(aPath).Skip(1).Select(l => string.Join(" ", l.Split('\t').Take(4).Select(f => f.Trim('"')))).ToList();
		}

		[Fact]
		public void CheckDelimitedAndExcelFilesAgainstSchema()
		{
			string lFolder = NewFolder();
			BusinessTaskExecutor lExecutor = NewExecutor(out RuntimeBusinessUniverse lUniverse);
			// good.csv matches the schema; bad.csv adds a column Extra and has "zz" as the Code of
			// its second data row.
			File.WriteAllText(Path.Combine(lFolder, "good.csv"), "Code;Name\n1;Alpha\n2;Beta\n");
			File.WriteAllText(Path.Combine(lFolder, "bad.csv"), "Code;Name;Extra\n1;Alpha;x\nzz;Beta;y\n");
			// Fields are found by their title under a schema variant's name.
			Assert.NotNull(NewSchema("Code", "Name").GetDataFieldWithLabel("*", "name"));
			// The sheet "Other" comes first and would give different lines if read; bad.xlsx must
			// yield the same two report lines as bad.csv, taken from its "Data" sheet.
			WriteWorkbook(Path.Combine(lFolder, "bad.xlsx"), new[] { "Other", "Code;Name", "7;Wrong sheet" }, new[] { "Data", "Code;Name;Extra", "1;Alpha;x", "zz;Beta;y" });
			foreach (string lInput in new[] { "good.csv", "bad.csv", "bad.xlsx" })
			{
				// A new schema is built for each input, with the format chosen by extension: .csv
				// uses the delimited format, the workbook the Excel one.
				RepositoryFile lFile = lInput.EndsWith(".csv") ? NewDelimitedFile(Path.Combine(lFolder, lInput), NewSchema("Code", "Name")) : NewExcelFile(Path.Combine(lFolder, lInput), NewSchema("Code", "Name"));
				RepositoryFile lReport = new RepositoryFile(Path.Combine(lFolder, lInput + ".report.txt")) { Configuration = new InformationConfigurationStatement() };
				// Inputs and outputs are matched to the task by the attribute names InputFile and
				// OutputReportFile.
				TaskLog lTaskLog = lExecutor.Execute("Ecm_CheckTableFile", new List<ObjectAttribute>() { FileAttribute("InputFile", lFile) }, new List<ObjectAttribute>() { FileAttribute("OutputReportFile", lReport) });
				// On failure the message lists every task result's title and description.
				Assert.False(lTaskLog.HasTaskErrorsOrExceptions(), string.Join("\n", lTaskLog.TaskResults.Select(r => r.Title.GetLabel() + " " + r.Description.GetLabel())));
				List<string> lLines = ReadCheckReport(lReport.Path);
				if (lInput == "good.csv")
				{
					Assert.Empty(lLines);
				}
				else
				{
					// The unknown column and the non-integer code of data row 2, column 1.
					Assert.Equal(new List<string>() { "E __FieldNotFound  ", "E __ValueType_Integer 2 1" }, lLines);
				}
			}
		}

		[Fact]
		public void CompareTwoTableFiles()
		{
			string lFolder = NewFolder();
			BusinessTaskExecutor lExecutor = NewExecutor(out RuntimeBusinessUniverse lUniverse);
			File.WriteAllText(Path.Combine(lFolder, "a.csv"), "Code;Name\n1;Alpha\n2;Beta\n3;Gamma\n");
			File.WriteAllText(Path.Combine(lFolder, "b.csv"), "Code;Name\n4;Delta\n2;Betta\n1;Alpha\n");
			OperationRuleSet_Comparison_TextTable lRuleSet = new OperationRuleSet_Comparison_TextTable();
			// Code must match exactly, while Name is scored with Dice.
			lRuleSet.SimilarityRules.Add(new CrossReferenceSimilarityRule(new TableColumnReference("Code"), new TableColumnReference("Code"), CrossReferenceAlgorithm.Exactitude, 1));
			lRuleSet.SimilarityRules.Add(new CrossReferenceSimilarityRule(new TableColumnReference("Name"), new TableColumnReference("Name"), CrossReferenceAlgorithm.Dice, 1));
			lRuleSet.SourceShowedFields.Add(new TableColumnReference("Name"));
			// The destination column is referenced by index 1. Destination row 3 below shows
			// "Alpha" for it, so index 1 is Name, the second column, and indexes count from 0.
			lRuleSet.DestinationShowedFields.Add(new TableColumnReference(1));
			// The rule set reaches the task as an XML string in the schema reference of an
			// attribute named CrossReferenceStatement, not as an object.
			ObjectAttribute lStatement = new ObjectAttribute("CrossReferenceStatement", ObjectAttributeValueType.Object) { Configuration = new InformationConfigurationStatement() { SchemaDefinitionReference = new InformationReference() { SourceKind = InformationReferenceSourceKind.XmlString, DataString = lRuleSet.ToXml() } } };
			RepositoryFile lReport = new RepositoryFile(Path.Combine(lFolder, "compare.xml")) { Configuration = new InformationConfigurationStatement() };

			TaskLog lTaskLog = lExecutor.Execute("Ecm_CompareTableFileToTableFile", new List<ObjectAttribute>() { FileAttribute("SourceFile", NewDelimitedFile(Path.Combine(lFolder, "a.csv"), null)), FileAttribute("DestinationFile", NewDelimitedFile(Path.Combine(lFolder, "b.csv"), null)), lStatement }, new List<ObjectAttribute>() { FileAttribute("OutputReportFile", lReport) });
			Assert.False(lTaskLog.HasTaskErrorsOrExceptions());
			// Besides an error-free log, the task must end in Completed.
			Assert.Equal(TaskExecutionStatus.Completed, lTaskLog.Task.Status);

			// The task writes its result as XML to the report path, read back here into the three
			// groups.
			CrossReferenceResult lResult = CrossReferenceResult.Load(lReport.Path, lTaskLog);
			// Row 1 matches destination row 3 on both rules; row 2 only on its code, which needs a
			// decision; row 3 matches nothing.
			TableRowCrossReference lFound = Assert.Single(lResult.FoundCrossReferences);
			Assert.Equal(1, lFound.SourceTableRowReference.RowIndex);
			Assert.Equal("Alpha", lFound.SourceTableRowReference.RowShowedColumns[0].Value);
			Assert.Equal(3, Assert.Single(lFound.DestinationTableRowReferences).RowIndex);
			Assert.Equal("Alpha", lFound.DestinationTableRowReferences[0].RowShowedColumns[0].Value);
			TableRowCrossReference lToBeDefined = Assert.Single(lResult.ToBeDefinedCrossReferences);
			Assert.Equal(2, lToBeDefined.SourceTableRowReference.RowIndex);
			// Row 2 is Beta, whose candidate is destination row 2, Betta: same code, different
			// name.
			Assert.Equal(new[] { 2 }, lToBeDefined.DestinationTableRowReferences.Select(r => r.RowIndex));
			Assert.Equal(3, Assert.Single(lResult.NotFoundCrossReferences).SourceTableRowReference.RowIndex);
		}

		[Fact]
		public void CopyFilesWithRenamingToLocalFolder()
		{
			string lFolder = NewFolder();
			Directory.CreateDirectory(Path.Combine(lFolder, "in"));
			Directory.CreateDirectory(Path.Combine(lFolder, "out"));
			// Two .CSV files match the filter and skip.txt does not; with a maximum of one file,
			// only one is copied.
			File.WriteAllText(Path.Combine(lFolder, "in", "Report.CSV"), "r");
			File.WriteAllText(Path.Combine(lFolder, "in", "skip.txt"), "s");
			File.WriteAllText(Path.Combine(lFolder, "in", "Second.CSV"), "s");
			BusinessTaskExecutor lExecutor = NewExecutor(out RuntimeBusinessUniverse lUniverse);
			// The task is created by unique name and given its inputs as the executor does, plain
			// values too: at most one file is copied.
			Ecm_CopyFileTask lTask = (Ecm_CopyFileTask)lUniverse.CreateBusinessObjectInstance(Constants.BusinessEntityVariableTypes.Runtime, "Ecm_CopyFile");
			// The trailing "/" and the MultipleInContainer kind make the source a folder whose
			// files are chosen by Filter.
			RepositoryFile lSource = new RepositoryFile(Path.Combine(lFolder, "in") + "/") { ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer, Filter = "*.CSV", Configuration = new InformationConfigurationStatement() { InformationFormatUniqueName = DelimitedFormat } };
			// For a container destination the Filter is a naming pattern. Report.CSV becomes
			// report_1.csv, so name and extension come out in lower case and the file index starts
			// at 1.
			RepositoryFile lDestination = new RepositoryFile(Path.Combine(lFolder, "out") + "/") { ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer, Filter = "%filename()_%fileindex().%fileextension()", Configuration = new InformationConfigurationStatement() { InformationFormatUniqueName = DelimitedFormat } };
			RepositoryFile lReport = new RepositoryFile(Path.Combine(lFolder, "copy.log")) { Configuration = new InformationConfigurationStatement() };
			// Plain values are passed beside the file input: a temporary folder under the test
			// folder, and MaximumFileNumber 1.
			lTask.UpdateInputs(new List<ObjectAttribute>() { FileAttribute("SourceFile", lSource), new ObjectAttribute("TemporaryFolderPath", Path.Combine(lFolder, "tmp")), new ObjectAttribute("MaximumFileNumber", 1, ObjectAttributeValueType.Integer) });
			// File outputs are set through UpdateNonValueOutputs, not passed as inputs.
			lTask.UpdateNonValueOutputs(new List<ObjectAttribute>() { FileAttribute("DestinationFile", lDestination), FileAttribute("OutputReportFile", lReport) });

			TaskLog lTaskLog = lExecutor.Execute(lTask);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptions(), string.Join("\n", lTaskLog.TaskResults.Select(r => r.Title.GetLabel() + " " + r.Description.GetLabel())));
			// Only report_1.csv is in out, with the content of Report.CSV.
			Assert.Equal(new[] { "report_1.csv" }, Directory.GetFiles(Path.Combine(lFolder, "out")).Select(Path.GetFileName));
			Assert.Equal("r", File.ReadAllText(Path.Combine(lFolder, "out", "report_1.csv")));
			Assert.True(File.Exists(lReport.Path));
			// The report output of the task itself is tagged with the report kind.
			Assert.Equal("ECM_Generic$Report_CopyFile", lTask.GetOutputWithName("OutputReportFile").InformationKindUniqueName);

			// To a server folder that takes no files: the failed push is the file's result, not a success.
			Ecm_CopyFileTask lFtpTask = (Ecm_CopyFileTask)lUniverse.CreateBusinessObjectInstance(Constants.BusinessEntityVariableTypes.Runtime, "Ecm_CopyFile");
			// The destination is the server root as a container, with the same FTP configuration
			// as the repository tests. The source and limits are those of the local copy.
			RepositoryFile lFtpDestination = new RepositoryFile("/") { ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer, ConnectionKindUniqueName = "Ftp", ConnectionConfiguration = global::Tests.cor_bizLibStandard_blb.FtpRepositoryTests.CreateConfiguration(Environment.GetEnvironmentVariable("FTPPORT") ?? "2121"), Configuration = new InformationConfigurationStatement() { InformationFormatUniqueName = DelimitedFormat } };
			RepositoryFile lFtpReport = new RepositoryFile(Path.Combine(lFolder, "ftp.log")) { Configuration = new InformationConfigurationStatement() };
			lFtpTask.UpdateInputs(new List<ObjectAttribute>() { FileAttribute("SourceFile", lSource), new ObjectAttribute("TemporaryFolderPath", Path.Combine(lFolder, "tmp")), new ObjectAttribute("MaximumFileNumber", 1, ObjectAttributeValueType.Integer) });
			lFtpTask.UpdateNonValueOutputs(new List<ObjectAttribute>() { FileAttribute("DestinationFile", lFtpDestination), FileAttribute("OutputReportFile", lFtpReport) });
			// The returned log isn't asserted; the report text carries the per-file outcome.
			lExecutor.Execute(lFtpTask);
			string lFtpReportText = File.ReadAllText(lFtpReport.Path);
			Assert.Contains("FTP upload failed", lFtpReportText);
			Assert.DoesNotContain("successfully copied", lFtpReportText);
		}

		[Fact]
		public void EtlDelimitedFileToDelimitedAndExcelFiles()
		{
			string lFolder = NewFolder();
			BusinessTaskExecutor lExecutor = NewExecutor(out RuntimeBusinessUniverse lUniverse);
			Guid lGuid = Guid.NewGuid();
			// Row 1 carries a GUID in Extra, read back as a Guid at the end; row 2's quoted Name
			// "Be;ta" holds the field delimiter.
			File.WriteAllText(Path.Combine(lFolder, "in.csv"), "Code;Name;Extra\n1;Alpha;" + lGuid + "\n2;\"Be;ta\";y\n");
			RepositoryFile lSource = NewDelimitedFile(Path.Combine(lFolder, "in.csv"), null);
			// The destination schema names the columns to take from the source, in its own order.
			RepositoryFile lDelimited = NewDelimitedFile(Path.Combine(lFolder, "out_%filename().%fileextension()"), NewSchema("Name", "Code"));
			RepositoryFile lExcel = NewExcelFile(Path.Combine(lFolder, "out_%filename().%fileextension()"), NewSchema("Name", "Code", "Extra"));
			// Same columns as the delimited output, but with TextDelimiter "none".
			RepositoryFile lBare = NewFile(Path.Combine(lFolder, "bare_%filename().%fileextension()"), DelimitedFormat, new FormatSettings_File_PlainTextDelimited() { Encoding = "UTF8", FieldDelimiter = ";", TextDelimiter = "none" }, NewSchema("Name", "Code"));
			foreach (RepositoryFile lDestination in new[] { lDelimited, lExcel, lBare })
			{
				TaskLog lTaskLog = lExecutor.Execute("Ecm_ETLTableFileToTableFile", new List<ObjectAttribute>() { FileAttribute("SourceFile", lSource) }, new List<ObjectAttribute>() { FileAttribute("DestinationFile", lDestination) });
				Assert.False(lTaskLog.HasTaskErrorsOrExceptions(), string.Join("\n", lTaskLog.TaskResults.Select(r => r.Title.GetLabel() + " " + r.Description.GetLabel())));
				Assert.Equal(TaskExecutionStatus.Completed, lTaskLog.Task.Status);
				// Besides having no errors, the results may contain no message of High
				// criticality.
				Assert.DoesNotContain(lTaskLog.GetTaskResults(true), r => r.Kind == TaskResult.TaskResultKind.Message && r.Criticality == TaskResult.TaskResultCriticality.High);
			}
			// Output follows the destination schema's order, Name before Code, drops Extra, and
			// quotes every field, keeping "Be;ta" whole.
			Assert.Equal(new[] { "\"Name\";\"Code\"", "\"Alpha\";\"1\"", "\"Be;ta\";\"2\"" }, File.ReadAllLines(Path.Combine(lFolder, "out_in.csv")));
			// The text delimiter "none", as detection gives it, writes fields bare.
			Assert.Equal(new[] { "Name;Code", "Alpha;1", "Be;ta;2" }, File.ReadAllLines(Path.Combine(lFolder, "bare_in.csv")));
			using (XLWorkbook lWorkbook = new XLWorkbook(Path.Combine(lFolder, "out_in.xlsx")))
			{
				IXLWorksheet lSheet = lWorkbook.Worksheet("Data");
				// A header row, then two data rows in the first two columns, with values read as
				// strings.
				Assert.Equal(new[] { "Name", "Code", "Alpha", "1", "Be;ta", "2" }, new[] { lSheet.Cell(1, 1), lSheet.Cell(1, 2), lSheet.Cell(2, 1), lSheet.Cell(2, 2), lSheet.Cell(3, 1), lSheet.Cell(3, 2) }.Select(c => c.GetString()));
				// Row 4 is empty: nothing follows the two data rows.
				Assert.True(lSheet.Cell(4, 1).IsEmpty());
			}
			// and back from the Excel file, its columns found by their header names, at most one line
			TaskLog lBackLog = lExecutor.Execute("Ecm_ETLTableFileToTableFile", new List<ObjectAttribute>() { FileAttribute("SourceFile", NewExcelFile(Path.Combine(lFolder, "out_in.xlsx"), null)), new ObjectAttribute("MaximumLineNumber", 1, ObjectAttributeValueType.Integer) }, new List<ObjectAttribute>() { FileAttribute("DestinationFile", NewDelimitedFile(Path.Combine(lFolder, "back.csv"), NewSchema("Code", "Name"))) });
			Assert.False(lBackLog.HasTaskErrorsOrExceptions());
			Assert.Equal(new[] { "\"Code\";\"Name\"", "\"1\";\"Alpha\"" }, File.ReadAllLines(Path.Combine(lFolder, "back.csv")));
			// Files without a header take their column names from the schema's fields, numbered from 1;
			// "none" reads fields bare.
			File.WriteAllText(Path.Combine(lFolder, "headless.csv"), "1;none or none\n");
			WriteWorkbook(Path.Combine(lFolder, "headless.xlsx"), new[] { "Data", "1;none or none" });
			// One delimited and one Excel source, both with HasHeader false and the schema Code,
			// Name, so column 1 becomes Code and column 2 Name.
			foreach (RepositoryFile lHeadless in new[] { NewFile(Path.Combine(lFolder, "headless.csv"), DelimitedFormat, new FormatSettings_File_PlainTextDelimited() { Encoding = "UTF8", FieldDelimiter = ";", TextDelimiter = "none", HasHeader = false }, NewSchema("Code", "Name")), NewFile(Path.Combine(lFolder, "headless.xlsx"), ExcelFormat, new FormatSettings_File_Excel() { Version = "2007", SheetName = "Data", HasHeader = false }, NewSchema("Code", "Name")) })
			{
				// The output path appends ".csv" to the source path, e.g. headless.xlsx.csv.
				string lNamed = lHeadless.Path + ".csv";
				Assert.False(lExecutor.Execute("Ecm_ETLTableFileToTableFile", new List<ObjectAttribute>() { FileAttribute("SourceFile", lHeadless) }, new List<ObjectAttribute>() { FileAttribute("DestinationFile", NewDelimitedFile(lNamed, NewSchema("Name", "Code"))) }).HasTaskErrorsOrExceptions());
				Assert.Equal(new[] { "\"Name\";\"Code\"", "\"none or none\";\"1\"" }, File.ReadAllLines(lNamed));
			}

			// The readers' ordinals start at 0, as their value accessors do, typed getters parse the row's
			// values, and a file is one result set.
			foreach (RepositoryFile lFile in new[] { lSource, NewExcelFile(Path.Combine(lFolder, "out_in.xlsx"), null) })
			{
				TaskLog lReadLog = new TaskLog();
				// LoadDocument opens a reader over the file. For both the schema-less delimited
				// source and the Excel file, names come from the header row, as GetOrdinal below
				// relies on.
				DocumentReader lReader = TableDocumentHandler.LoadDocument(lFile, ref lReadLog);
				object[] lValues = new object[lReader.FieldCount];
				Assert.True(lReader.Read());
				// GetValues fills the array and returns the number of values, which equals
				// FieldCount.
				Assert.Equal(lReader.FieldCount, lReader.GetValues(lValues));
				Assert.Equal("Alpha", lValues[lReader.GetOrdinal("Name")]);
				Assert.Equal("Name", lReader.GetName(lReader.GetOrdinal("Name")));
				// Fields are typed string, yet GetInt32 and GetGuid parse the row's "1" and GUID
				// text.
				Assert.Equal(typeof(string), lReader.GetFieldType(0));
				Assert.Equal(1, lReader.GetInt32(lReader.GetOrdinal("Code")));
				Assert.Equal(lGuid, lReader.GetGuid(lReader.GetOrdinal("Extra")));
				// NextResult is false because there is no second result set.
				Assert.False(lReader.NextResult());
				lReader.Close();
				// IsClosed is asserted only for the delimited source; for the Excel file the
				// condition holds either way.
				Assert.True(lFile != lSource || lReader.IsClosed);
			}
		}

		[Fact]
		public void DetectDelimitedFileSettingsAndSchema()
		{
			string lPath = Path.Combine(NewFolder(), "data.txt");
			// Big-endian UTF-16 with quoted fields split by "|", and non-ASCII text in both header
			// and data, so detection has to work out all three settings.
			File.WriteAllText(lPath, "\"Code\"|\"Nom été\"\n\"1\"|\"Ärger\"\n", Encoding.BigEndianUnicode);
			DocumentSchema_TextTable lSchema = new DocumentSchema_TextTable();
			TaskLog lTaskLog = new TaskLog();
			// DetectSettings returns the file with a configuration holding the detected settings
			// object.
			RepositoryFile lFile = (RepositoryFile)lSchema.DetectSettings(new RepositoryFile(lPath), ref lTaskLog);
			FormatSettings_File_PlainTextDelimited lSettings = Assert.IsType<FormatSettings_File_PlainTextDelimited>(lFile.Configuration.GetSettingsObject());
			Assert.Equal(new[] { "BigEndianUnicode", "\"", "|" }, new[] { lSettings.Encoding, lSettings.TextDelimiter, lSettings.FieldDelimiter });
			// The detected format name begins with the kind name and "$".
			Assert.StartsWith(lFile.Configuration.InformationKindUniqueName + "$", lFile.Configuration.InformationFormatUniqueName);

			ObjectAttribute lAttribute = new ObjectAttribute("File", ObjectAttributeValueType.Object) { InformationCarrierKind = InformationCarrier.InformationCarrierKind.RepositoryFile, Configuration = lFile.Configuration };
			lAttribute.SetValue(lFile);
			// Update reads the header of the file carried by the attribute and makes a field for
			// each column, indexed from 1.
			lSchema.Update(lAttribute);
			Assert.Equal(new[] { "Code", "Nom été" }, lSchema.Detail.Attributes.Select(a => a.Name));
			Assert.Equal(new[] { 1, 2 }, lSchema.Detail.Attributes.Select(a => a.Index));
		}

		[Fact]
		public void DesktopViewersOfKindsAndFormats()
		{
			// As the main controller asks: the kind or format of the object, then its "winForms" viewer.
			NewExecutor(out RuntimeBusinessUniverse lUniverse);
			// Keys are either objects, whose kind unique name is looked up, or report kind names
			// given as strings; values are the expected class names.
			Dictionary<object, string> lViewers = new Dictionary<object, string>()
			{
				{ new DocumentSchema_TextTable(), "quasaRen.controls.schemas.documentSchema_textTable.DocumentSchemaEditor_TextTable" },
				{ new OperationRuleSet_Comparison_TextTable(), "quasaRen.controls.schemas.operationRuleSet_comparison.OperationRuleSetEditor_Comparison_TextTable" },
				{ new FormatSettings_File_PlainTextDelimited(), "quasaRen.controls.settings.FormatSettingsEditor_PlainTextDelimited" },
				{ new FormatSettings_File_Excel(), "quasaRen.controls.settings.FormatSettingsEditor_Excel" },
				{ "ECM_Generic$Report_CheckTextTable", "quasaRen.controls.documents.DocumentViewer_Check" },
				{ "ECM_Generic$Report_CompareTextTable", "quasaRen.controls.documents.DocumentViewer_Compare" }
			};
			foreach (KeyValuePair<object, string> lViewer in lViewers)
			{
				string lUniqueName = lViewer.Key as string;
				if (lUniqueName == null)
					lUniverse.GetBusinessObjectKind(lViewer.Key, out lUniqueName);
				// Format settings use the FormatSettingsViewer kind; everything else, report kinds
				// included, uses the DocumentSchemaViewer kind, both for "winForms".
				AssemblyHelper.ClassReference lReference = lUniverse.GetAssemblyReference(lViewer.Key is FormatSettings ? BusinessLibrary.BusinessObjectViewerKind.FormatSettingsViewer : BusinessLibrary.BusinessObjectViewerKind.DocumentSchemaViewer, lUniqueName, "winForms");
				Assert.Equal("quasaRen", lReference.AssemblyName);
				Assert.Equal(lViewer.Value, lReference.ClassName);
			}
		}

		[Fact]
		public void SimilarityAlgorithms()
		{
			// Exactitude ignores case and leading, trailing and doubled spaces, but a trailing "s"
			// gives 0.
			Assert.Equal(100, CrossReferenceHelper_Exactitude.Estimate("  Big  Apple ", "big apple"));
			Assert.Equal(0, CrossReferenceHelper_Exactitude.Estimate("Big Apple", "Big Apples"));
			// With the third argument 1 a comma doesn't match a space; with 2 it does.
			Assert.Equal(0, CrossReferenceHelper_Exactitude.Estimate("Big,Apple", "Big Apple", 1));
			Assert.Equal(100, CrossReferenceHelper_Exactitude.Estimate("Big,Apple", "Big Apple", 2));
			// GlobalSimilarity ignores case, gives 0 against an empty string, and gives 3 for "ab"
			// against "abab".
			Assert.Equal(100, CrossReferenceHelper_GlobalSimilarity.Estimate("Apple", "APPLE"));
			Assert.Equal(0, CrossReferenceHelper_GlobalSimilarity.Estimate("Apple", ""));
			Assert.Equal(3f, CrossReferenceHelper_GlobalSimilarity.Estimate("ab", "abab"));
			// One exact word (5) and one prefix "ab" of "abcd" (0.5), averaged over 2 words, times 6.
			Assert.Equal(16.5f, CrossReferenceHelper_WordMatching.Estimate("big ab", "big abcd"));
			// Word matching ignores case too, so identical words give 100.
			Assert.Equal(100, CrossReferenceHelper_WordMatching.Estimate("Big Apple", "big apple"));
		}

		[Fact]
		public void CrossReferenceResultSaveAndLoad()
		{
			// The sub folder doesn't exist yet, and SaveXml must still return true.
			string lPath = Path.Combine(NewFolder(), "sub", "result.xml");
			CrossReferenceResult lResult = new CrossReferenceResult() { SourceShowedFields = new List<TableColumnReference>() { new TableColumnReference("Name") }, DestinationShowedFields = new List<TableColumnReference>() { new TableColumnReference(1) } };
			// A fractional Mark checks that floats survive the round trip.
			TableRowCrossReference lCrossReference = new TableRowCrossReference() { SourceTableRowReference = new TableRowReference_Showed() { RowIndex = 3 }, DestinationTableRowReferences = new List<TableRowReference_Estimated>() { new TableRowReference_Estimated() { RowIndex = 5, Mark = 92.5f } } };
			lCrossReference.SourceTableRowReference.RowShowedColumns.Add(new TableColumnReference_Valued("Name", "Alpha"));
			lResult.FoundCrossReferences.Add(lCrossReference);
			lResult.NotFoundCrossReferences.Add(new TableRowCrossReference() { SourceTableRowReference = new TableRowReference_Showed() { RowIndex = 4 } });
			Assert.True(lResult.SaveXml(lPath));

			TaskLog lTaskLog = new TaskLog();
			CrossReferenceResult lLoaded = CrossReferenceResult.Load(lPath, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptions());
			TableRowCrossReference lFound = Assert.Single(lLoaded.FoundCrossReferences);
			Assert.Equal(3, lFound.SourceTableRowReference.RowIndex);
			Assert.Equal("Alpha", lFound.SourceTableRowReference.RowShowedColumns[0].Value);
			Assert.Equal(92.5f, lFound.DestinationTableRowReferences[0].Mark);
			Assert.Equal(4, Assert.Single(lLoaded.NotFoundCrossReferences).SourceTableRowReference.RowIndex);
			// A column referenced by index stays an index reference after loading.
			Assert.Equal(TableColumnReference.TableColumnReferenceKind.Index, lLoaded.DestinationShowedFields[0].GetKind());
			Assert.Equal(1, lLoaded.DestinationShowedFields[0].ColumnIndex);

			// A missing file gives an empty result and the reason in the log.
			Assert.Empty(CrossReferenceResult.Load(lPath + ".missing", lTaskLog).FoundCrossReferences);
			Assert.True(lTaskLog.HasTaskErrorsOrExceptions());
		}
	}
}
