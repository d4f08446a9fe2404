/*
 * Runs the process engine end to end on disk. NewEngineFolder writes an engine folder, a
 * repository with a one-second check delay, and a saved project holding a copied check library.
 * NewCheckProfile writes a CSV, its schema and its format settings into the project's files
 * folder, and binds them to a clone of the Ecm_CheckTableFile task. The first test submits orders
 * at three priorities plus one for another engine, starts a BpmEngine named "main", and waits for
 * the reports to appear in priority order. The second test shows that an unreadable order file is
 * reported and removed without blocking the next order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using cor_runtime_wdl.application.actions;
using cor_runtime_wdl.application.options;
using cor_runtime_wdl.application.system;
using garbeRen.informationKinds.schemas;
using garbeRen.informationKinds.settings;
using pbl_bizLibBpm_blb.classes.actions;
using raldelio.business.tasks;
using raldelio.data.configuration;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.system.assembly;
using raldelio.system.tracking;
using sydeVan.classes.engine;
using sydeVan.projects.bpm;
using Xunit;

namespace Tests.sydeVan
{
	public class EngineTests
	{
		private static string NewFolder()
		{
			// The trailing "/" lets callers append file and folder names by plain concatenation.
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		/// <summary>An engine folder whose repository ticks every second, and a saved project there using 006's library.</summary>
		private static BpmProjectManager NewEngineFolder(string aRoot)
		{
			Directory.CreateDirectory(aRoot + "engine");
			// Maps the data module ECM_MAIN_RP to the repository folder created under the same
			// root.
			File.WriteAllText(aRoot + "engine/application_datamodules.xml", "<dataModuleDictionary><dataModule name=\"ECM_MAIN_RP\" path=\"" + aRoot + "repository/\" /></dataModuleDictionary>");
			Directory.CreateDirectory(aRoot + "repository/settings/bpmEngines");
			ApplicationOptionStatement lOptions = new ApplicationOptionStatement();
			// Zero minutes and one second together give the engine's one-second check delay.
			lOptions.AddAttribute("CheckDelay_m", 0, ObjectAttributeValueType.Number);
			lOptions.AddAttribute("CheckDelay_s", 1, ObjectAttributeValueType.Number);
			Assert.True(lOptions.SaveXml(aRoot + "repository/settings/bpmEngines/main_settings.xml"));

			// No key is given, and libraries load into the current AppDomain.
			BpmProjectManager lManager = new BpmProjectManager(new AppDomainPool(), null, BpmProjectManager.DomainLoadingMode.CurrentDomain);
			lManager.SetFolders(aRoot + "repository/projects/", aRoot + "repository/extensions/");
			Assert.False(lManager.Create("engine", null, null, null).HasTaskErrorsOrExceptions());
			string lBin = AppDomain.CurrentDomain.BaseDirectory + "/";
			// Copies the ECM_Generic files and garbeRen.dll into the project's library folder, so
			// that ReLoad below makes the Ecm_CheckTableFile task available.
			foreach (string lFile in Directory.GetFiles(lBin + "lib", "ECM_Generic.*").Concat(new[] { lBin + "garbeRen.dll" }))
			{
				File.Copy(lFile, lManager.GetProjectLibraryFolder() + Path.GetFileName(lFile));
			}
			// The project is saved under repository/projects, the same folder the order handler is
			// given in the engine test.
			Assert.False(lManager.SaveMLS(aRoot + "repository/projects/engine.mls").HasTaskErrorsOrExceptions());
			Assert.False(lManager.ReLoad().HasTaskErrorsOrExceptions());
			return lManager;
		}

		/// <summary>A profile checking a delimited file ("Code" must be an integer) into a report.</summary>
		private static BpmActionProfile NewCheckProfile(BpmProjectManager aManager, string aName, string aContent, ActionPriority aPriority)
		{
			string lFolder = aManager.GetProjectFilesFolder();
			// The CSV sits beside the schema, the settings and the report in the project's files
			// folder.
			File.WriteAllText(lFolder + aName + ".csv", aContent);
			DocumentSchema_TextTable lSchema = new DocumentSchema_TextTable();
			lSchema.Repair();
			foreach (string lField in new[] { "Code", "Name" })
			{
				ObjectAttribute lAttribute = new ObjectAttribute(lField, lField == "Code" ? ObjectAttributeValueType.Integer : ObjectAttributeValueType.Text);
				lAttribute.Title.SetValue(lField);
				lAttribute.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement();
				// The constraint is true only for Code and has High criticity. A non-integer code
				// such as "zz" then puts "__ValueType_Integer" into the report.
				lAttribute.ValueConstraintStatement.Attributes.Add(new ObjectAttribute("__ValueType_Integer", lField == "Code", ObjectAttributeValueType.Boolean) { Criticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High });
				lSchema.Detail.Attributes.Add(lAttribute);
			}
			// Field indexes are refreshed only after both fields are added, before the schema is
			// written out.
			lSchema.UpdateFieldIndexes();
			File.WriteAllText(lFolder + "schema.xml", lSchema.ToXml());
			using (StreamWriter lWriter = new StreamWriter(lFolder + "settings.xml"))
			{
				// A ";" delimiter with a header row matches the "Code;Name" first line of each
				// CSV.
				new XmlSerializer(typeof(FormatSettings_File_PlainTextDelimited)).Serialize(lWriter, new FormatSettings_File_PlainTextDelimited() { Encoding = "UTF8", FieldDelimiter = ";", HasHeader = true });
			}

			// Each profile clones the universe's task, so setting inputs here leaves the shared
			// definition untouched.
			BusinessTask lTask = aManager.BusinessUniverse.GetBusinessTaskWithUniqueName("Ecm_CheckTableFile").Clone();
			ObjectAttribute lInput = lTask.Inputs.First(i => i.Name == "InputFile");
			lInput.Configuration = new InformationConfigurationStatement()
			{
				InformationKindUniqueName = "ECM_Generic$TextTable",
				InformationFormatUniqueName = "ECM_Generic$TextTable$File_PlainTextDelimited",
				SettingsDefinitionReference = new InformationReference() { SourceKind = InformationReferenceSourceKind.XmlFile, FilePath = lFolder + "settings.xml" },
				SchemaDefinitionReference = new InformationReference() { SourceKind = InformationReferenceSourceKind.XmlFile, FilePath = lFolder + "schema.xml" }
			};
			// The file value carries the same configuration as the input, so the format and schema
			// reach the check.
			lInput.SetValue(new RepositoryFile(lFolder + aName + ".csv") { Configuration = lInput.Configuration });
			ObjectAttribute lOutput = lTask.Outputs.First(o => o.Name == "OutputReportFile");
			lOutput.Configuration = new InformationConfigurationStatement();
			// The report path, name plus ".report.txt", is the file the engine test waits for.
			lOutput.SetValue(new RepositoryFile(lFolder + aName + ".report.txt") { Configuration = lOutput.Configuration });
			return new BpmActionProfile(lTask) { Name = aName, Priority = aPriority };
		}

		[Fact]
		public void EngineRunsSubmittedOrdersByPriority()
		{
			string lRoot = NewFolder();
			BpmProjectManager lManager = NewEngineFolder(lRoot);
			string lOrderFolder = lRoot + "repository/runtime/bpmEngines/";
			ActionOrderHandler lHandler = new ActionOrderHandler(lOrderFolder, lRoot + "repository/projects/");
			// The low order checks its first line only: its project's plain input reaches the task.
			BpmActionProfile lLow = NewCheckProfile(lManager, "low", "Code;Name\n1;A\nzz;B\n", ActionPriority.Low);
			// Only one line is read, so "zz;B" is never checked and the low report must not
			// contain the constraint name.
			lLow.BusinessTask.Inputs.First(i => i.Name == "MaximumLineNumber").SetValue(1);
			// The last argument binds an order to an engine. Null here and "main" below are run by
			// the engine named "main", while "other" is not.
			Assert.False(lHandler.SubmitExecutionOrder(lManager.CurrentProject, null, lLow, "me", null).HasTaskErrorsOrExceptions());
			Assert.False(lHandler.SubmitExecutionOrder(lManager.CurrentProject, null, NewCheckProfile(lManager, "normal", "Code;Name\n1;A\n", ActionPriority.Normal), "me", "main").HasTaskErrorsOrExceptions());
			Assert.False(lHandler.SubmitExecutionOrder(lManager.CurrentProject, null, NewCheckProfile(lManager, "high", "Code;Name\nzz;B\n", ActionPriority.High), "me", null).HasTaskErrorsOrExceptions());
			// An order bound to another engine is left alone.
			Assert.False(lHandler.SubmitExecutionOrder(lManager.CurrentProject, null, NewCheckProfile(lManager, "other", "Code;Name\n1;A\n", ActionPriority.High), "me", "other").HasTaskErrorsOrExceptions());
			// One .ord file is written per submission, four in all, before the engine starts.
			Assert.Equal(4, Directory.GetFiles(lOrderFolder, "*.ord").Length);

			// aApplicationFileName "main" names this engine, which decides which orders it takes
			// and the name of its main.ack file.
			BpmEngine lEngine = new BpmEngine(lRoot + "engine/", RuntimeMode.Runtime, null, aApplicationFileName: "main");
			// On failure, the assertion message lists every title and description from the
			// engine's log.
			Assert.True(lEngine.Start(), string.Join("\n", lEngine.TaskLog.TaskResults.Select(r => r.Title.GetLabel() + " " + r.Description.GetLabel())));
			try
			{
				string lFiles = lManager.GetProjectFilesFolder();
				// The high order is taken first, the normal one after it, the low one last.
				string[] lReports = new[] { "high", "normal", "low" }.Select(n => lFiles + n + ".report.txt").ToArray();
				// Each report must exist before any later one does. This checks the run order
				// high, then normal, then low.
				for (int i = 0; i < lReports.Length; i++)
				{
					Assert.True(SpinWait.SpinUntil(() => File.Exists(lReports[i]), 30000));
					Assert.DoesNotContain(lReports.Skip(i + 1), File.Exists);
				}
				// The check found the non-integer code of the high order's file only.
				Assert.Contains("__ValueType_Integer", File.ReadAllText(lFiles + "high.report.txt"));
				Assert.DoesNotContain("__ValueType_Integer", File.ReadAllText(lFiles + "normal.report.txt"));
				Assert.DoesNotContain("__ValueType_Integer", File.ReadAllText(lFiles + "low.report.txt"));
				// The order bound to "other" is still waiting, its file ending in "_other.ord".
				Assert.Single(Directory.GetFiles(lOrderFolder, "*_other.ord"));
				// One log file is expected per executed order, three in all.
				Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(lManager.GetProjectLogsFolder(), "*.log").Length == 3, 30000));
				// While running, the ack file reports "pendingJobs". After Stop it holds
				// "Stopped_User".
				Assert.Contains("pendingJobs", File.ReadAllText(lOrderFolder + "main.ack"));
			}
			finally
			{
				// Stopping in finally ends the engine even when an assertion above fails.
				lEngine.Stop();
			}
			Assert.Contains("Stopped_User", File.ReadAllText(lOrderFolder + "main.ack"));
		}

		[Fact]
		public void UnreadableOrderDoesNotBlockTheNext()
		{
			string lFolder = NewFolder();
			// One folder serves as both the order folder and the projects folder.
			ActionOrderHandler lHandler = new ActionOrderHandler(lFolder, lFolder);
			// An empty task with high priority is enough to write an order file.
			Assert.False(lHandler.SubmitExecutionOrder(null, null, new BpmActionProfile(new BusinessTask()) { Priority = ActionPriority.High }).HasTaskErrorsOrExceptions());
			// Sorted before the good order.
			File.WriteAllText(lFolder + "high_0000-00-00_bad_.ord", "not an order");

			BpmActionExecutionOrder lOrder;
			// The first call reads the bad file: it logs a problem and returns no order. The
			// second call returns the good one, and no .ord files remain, so both files are
			// removed once read.
			Assert.True(lHandler.GetFirstExecutionOrder(out lOrder).HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Null(lOrder);
			Assert.False(lHandler.GetFirstExecutionOrder(out lOrder).HasTaskErrorsOrExceptions());
			Assert.NotNull(lOrder);
			Assert.Empty(Directory.GetFiles(lFolder, "*.ord"));
		}
	}
}
