/*
 * Exercises runtime start-up from a throwaway application folder on disk. NewAppFolder must run
 * first: every later path is built from the folder it returns, and its data module file points
 * ECM_MAIN_RP at repo/. WriteLibraries then adds two libraries, testlib with script words whose
 * methods are in the test assembly, and bpmrt mapping a task to a class in pbl_bizLibBpm_blb. The
 * tests start an ApplicationManager, a RuntimeBusinessUniverse or the TestEngine subclass of
 * LocalApplicationManager, and check what was loaded or written. The engine test starts once,
 * edits the settings file that start wrote, restarts with a new engine and polls the ack file its
 * timer updates.
 */
using System;
using System.IO;
using System.Threading;
using raldelio.business.entities;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tasks;
using raldelio.system.tracking;
using cor_runtime_wdl.application;
using cor_runtime_wdl.application.options;
using cor_runtime_wdl.application.system;
using cor_runtime_wdl.business.universe;
using cor_runtime_wdl.data.context;
using Xunit;

namespace Tests.cor_runtime_wdl
{
	public class RuntimeTests
	{
		/// <summary>
		/// Namespace attribute spliced into the root element of every library, script and task
		/// dictionary XML written below.
		/// </summary>
		private const string Ns = "xmlns=\"http://www.w3.org/2001/dkm.xsd\"";

		/// <summary>A new application folder with its data modules (ECM_MAIN_RP under it).</summary>
		private static string NewAppFolder()
		{
			// The folder name is a GUID in N format (32 hex digits, no hyphens), unique per call.
			// The trailing slash lets callers append names by plain concatenation, as in lFolder +
			// "repo/".
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(lFolder);
			// Declares the single data module ECM_MAIN_RP with its instance path at the repo/
			// subfolder; the engine test later finds its settings and ack files under that path.
			File.WriteAllText(lFolder + ApplicationManager.DataModuleFileName,
				"<dataModuleDictionary><dataModule name=\"ECM_MAIN_RP\" path=\"" + lFolder + "repo/\" /></dataModuleDictionary>");
			return lFolder;
		}

		/// <summary>The library "testlib" (001's test script words, in the Tests assembly) with a chained word,
		/// and the library "bpmrt" declaring 009's While task.</summary>
		private static void WriteLibraries(string aLibFolder)
		{
			Directory.CreateDirectory(aLibFolder + "testlib");
			File.WriteAllText(aLibFolder + "testlib/testlib.library.xml", "<businessLibrary " + Ns + " name=\"testlib\"><assemblyName>Tests</assemblyName><fileName>Tests.dll</fileName></businessLibrary>");
			// Word names escape the arrow as &gt; because they sit in an XML attribute.
			// Table->Field is listed before Table, and Missing->Orphan names a parent that no word
			// declares; the start-up test checks that such a word is dropped.
			File.WriteAllText(aLibFolder + "testlib/testlib.scripts.xml", "<scriptDictionary " + Ns + " businessLibraryName=\"testlib\"><scriptWords>"
				+ "<scriptWord name=\"Table-&gt;Field\" uniqueName=\"Field\"><kind>Variable</kind><methodName>Var_Table_Field</methodName><minParameterNumber>1</minParameterNumber><maxParameterNumber>1</maxParameterNumber></scriptWord>"
				+ "<scriptWord name=\"Table\" uniqueName=\"Table\"><kind>Variable</kind><methodName>Var_Table</methodName><minParameterNumber>1</minParameterNumber><maxParameterNumber>1</maxParameterNumber></scriptWord>"
				+ "<scriptWord name=\"Missing-&gt;Orphan\" uniqueName=\"Orphan\"><methodName>Var_Table</methodName></scriptWord>"
				+ "</scriptWords></scriptDictionary>");
			Directory.CreateDirectory(aLibFolder + "bpmrt");
			File.WriteAllText(aLibFolder + "bpmrt/bpmrt.library.xml", "<businessLibrary " + Ns + " name=\"bpmrt\"><assemblyName>pbl_bizLibBpm_blb</assemblyName><fileName>pbl_bizLibBpm_blb.dll</fileName></businessLibrary>");
			// The class name pairs the type's full name with its assembly name; the universe test
			// creates this task from its unique name.
			File.WriteAllText(aLibFolder + "bpmrt/bpmrt.tasks.xml", "<businessTaskDictionary " + Ns + " businessLibraryName=\"bpmrt\"><tasks>"
				+ "<task><uniqueName>Bpm_Conditional_While</uniqueName><className>pbl_bizLibBpm_blb.tasks.Bpm_Conditional_While,pbl_bizLibBpm_blb</className></task>"
				+ "</tasks></businessTaskDictionary>");
		}

		[Fact]
		public void ApplicationManagerStartsWithOptionsDataModulesAndLibraries()
		{
			string lFolder = NewAppFolder();
			// The options file repeats keys that the definition below also sets, and the asserts
			// show the file's value wins: MaxRows 500 over 100, Autosave true over false, culture
			// fr over en. DefaultTheme and IsUpdateChecked are set only in the definition and come
			// through unchanged.
			ApplicationOptionStatement lOptions = new ApplicationOptionStatement() { DefaultUICultureName = "fr" };
			lOptions.AddAttribute("waveRunningMode", "external");
			lOptions.AddAttribute("MaxRows", "500");
			lOptions.AddAttribute("Autosave", true, ObjectAttributeValueType.Boolean);
			lOptions.SaveXml(lFolder + ApplicationManager.OptionFileName);
			WriteLibraries(lFolder + "lib/");
			// a malformed library and one whose assembly is missing are reported; the others start
			Directory.CreateDirectory(lFolder + "lib/broken");
			File.WriteAllText(lFolder + "lib/broken/broken.library.xml", "<businessLibrary");
			Directory.CreateDirectory(lFolder + "lib/noasm");
			File.WriteAllText(lFolder + "lib/noasm/noasm.library.xml", "<businessLibrary " + Ns + " name=\"noasm\"><assemblyName>NoSuchAssembly</assemblyName><fileName>NoSuchAssembly.dll</fileName></businessLibrary>");
			ApplicationOptionStatement lDefinition = new ApplicationOptionStatement() { DefaultTheme = "default", DefaultUICultureName = "en" };
			lDefinition.AddAttribute("IsUpdateChecked", "true");
			lDefinition.AddAttribute("MaxRows", "100");
			lDefinition.AddAttribute("Autosave", false, ObjectAttributeValueType.Boolean);

			ApplicationManager lManager = new ApplicationManager(lFolder, RuntimeMode.Runtime, lDefinition, null, lFolder + "user");
			// The failure message joins the task results' titles and descriptions, so a failed
			// start shows what went wrong.
			Assert.True(lManager.Start(), string.Join("|", lManager.TaskLog.GetTaskResults(true).ConvertAll(r => r.Title.GetLabel("*") + ":" + r.Description.GetLabel("*"))));
			Assert.True(lManager.IsLoadCompleted);
			Assert.Equal("external", lManager.OptionStatement.GetAttributeStringValue("waveRunningMode"));
			Assert.Equal("true", lManager.OptionStatement.GetAttributeStringValue("IsUpdateChecked"));
			Assert.Equal("500", lManager.OptionStatement.GetAttributeStringValue("MaxRows"));
			Assert.Equal(true, lManager.OptionStatement.GetAttributeValue("Autosave"));
			// The two faulty libraries are reported as warnings while Start still succeeds, and
			// their file or assembly names appear in the descriptions.
			Assert.True(lManager.TaskLog.HasTaskWarnings());
			string lWarnings = string.Join("|", lManager.TaskLog.GetTaskResults(true).ConvertAll(r => r.Description.GetLabel("*")));
			Assert.Contains("broken.library.xml", lWarnings);
			Assert.Contains("'NoSuchAssembly' of the business library file", lWarnings);
			Assert.Equal("fr", lManager.OptionStatement.DefaultUICultureName);
			Assert.Equal("default", lManager.OptionStatement.DefaultTheme);
			// The lower-case name still finds the module declared as ECM_MAIN_RP.
			Assert.Equal(lFolder + "repo/", lManager.DataModuleDictionary.GetInstancePath("ecm_main_rp"));
			Assert.Equal(3, lManager.BusinessUniverse.Libraries.Count);

			// the chained word, declared after its parent's child, runs through the interpreter; the orphan is left out
			ScriptInterpreter lInterpreter = new ScriptInterpreter(lManager.BusinessUniverse, new RuntimeDataContext(lManager.BusinessUniverse));
			string lResult;
			Assert.False(lInterpreter.Interpret("%Table(\"T\")->%Field(\"ID\")", out lResult, null).HasTaskErrorsOrExceptions());
			Assert.Equal("T.ID", lResult);
			Assert.Null(lManager.BusinessUniverse.GetScriptWordWithUniqueName("Orphan"));
		}

		[Fact]
		public void ApplicationManagerWithoutDataModulesDoesNotComplete()
		{
			string lFolder = NewAppFolder();
			// Removing the only data module file makes start-up return false with logged errors
			// rather than throw.
			File.Delete(lFolder + ApplicationManager.DataModuleFileName);
			ApplicationManager lManager = new ApplicationManager(lFolder, RuntimeMode.Runtime);
			Assert.False(lManager.Start());
			Assert.True(lManager.TaskLog.HasTaskErrors());
		}

		[Fact]
		public void RuntimeUniverseCreatesABusinessObjectByUniqueName()
		{
			string lLibFolder = NewAppFolder() + "lib/";
			WriteLibraries(lLibFolder);
			RuntimeBusinessUniverse lUniverse = new RuntimeBusinessUniverse();
			// any file of a lib folder may be handed over: only a library file gives a library
			Assert.Null(RuntimeBusinessUniverse.CreateBusinessLibrary(AppDomain.CurrentDomain, lLibFolder + "bpmrt/bpmrt.tasks.xml"));
			lUniverse.AddLibrary(RuntimeBusinessUniverse.CreateBusinessLibrary(AppDomain.CurrentDomain, lLibFolder + "bpmrt/bpmrt.library.xml"));

			// The unique name is given in lower case yet resolves, and the created object carries
			// the declared casing Bpm_Conditional_While.
			object lTask = lUniverse.CreateBusinessObjectInstance(Constants.BusinessEntityVariableTypes.Runtime, "bpm_conditional_while");
			Assert.IsType<global::pbl_bizLibBpm_blb.tasks.Bpm_Conditional_While>(lTask);
			Assert.Equal("Bpm_Conditional_While", ((global::raldelio.business.tasks.BusinessTask)lTask).UniqueName);
			Assert.Equal("bpmrt", lUniverse.GetBusinessTaskWithUniqueName("Bpm_Conditional_While").BusinessLibraryName);
			Assert.Null(lUniverse.CreateBusinessObjectInstance(BasicBusinessEntity.Task, "unknown"));
		}

		private class TestEngine : LocalApplicationManager
		{
			public int Ticks;

			/// <summary>
			/// The instance name Engine1 appears lower-cased in the settings and ack file names the
			/// test reads.
			/// </summary>
			public TestEngine(string aFolder) : base(aFolder, RuntimeMode.Runtime, null, null, null, "Engine1")
			{
				// On each tick the handler sets the status to Processing and asks for a restart
				// only while fewer than two ticks have run. Tick 1 gives 1 < 2, true; tick 2 gives
				// 2 < 2, false, so the timer stops after two ticks.
				OnTimerTicked += (TaskLog aTaskLog, ref bool aIsRestarted) =>
				{
					Ticks++;
					ExecutionStatus = Task.TaskExecutionStatus.Processing;
					aIsRestarted = Ticks < 2;
				};
			}

			protected override void CustomAckLog(ObjectDetail aOptionDetail)
			{
				aOptionDetail.AddAttribute("pendingJobs", Ticks);
			}
		}

		[Fact]
		public void LocalApplicationManagerTicksAndWritesItsAck()
		{
			string lFolder = NewAppFolder();
			TestEngine lEngine = new TestEngine(lFolder);
			Assert.True(lEngine.Start());
			// the default dynamic options were written: a check every minute
			ApplicationOptionStatement lSettings = ApplicationOptionStatement.Load(lFolder + "repo/settings/bpmEngines/engine1_settings.xml", false, new TaskLog());
			Assert.Equal("1", lSettings.GetAttributeStringValue("CheckDelay_m"));
			// Zero minutes plus one second makes the next engine tick every second, so the test
			// does not wait a minute.
			lSettings.AddAttribute("CheckDelay_m", 0);
			lSettings.AddAttribute("CheckDelay_s", 1);
			lSettings.SaveXml(lFolder + "repo/settings/bpmEngines/engine1_settings.xml");
			// The engine is stopped and a new one started, so the edited delay is the one in force
			// for the tick checks.
			lEngine.Stop();

			lEngine = new TestEngine(lFolder);
			Assert.True(lEngine.Start());
			string lAckFilePath = lFolder + "repo/runtime/bpmEngines/engine1.ack";
			Assert.Equal("Pending", ObjectDetail.Load(lAckFilePath, false, new TaskLog()).GetAttributeStringValue("state"));
			// Polls for at most 100 × 100 ms, about ten seconds, until two ticks have run.
			for (int i = 0; i < 100 && lEngine.Ticks < 2; i++)
				Thread.Sleep(100);
			// The extra 1.5 s is longer than the one-second delay, so a third tick would show up
			// here if the timer had restarted.
			Thread.Sleep(1500);
			// the handler did not restart the timer after its second tick
			Assert.Equal(2, lEngine.Ticks);
			ObjectDetail lAck = ObjectDetail.Load(lAckFilePath, false, new TaskLog());
			Assert.Equal("Processing", lAck.GetAttributeStringValue("status"));
			Assert.Equal("2", lAck.GetAttributeStringValue("pendingJobs"));
			Assert.True(DateTime.Now - DateTime.Parse(lAck.GetAttributeStringValue("lastTickDate")) < TimeSpan.FromMinutes(1));

			lEngine.Stop();
			lAck = ObjectDetail.Load(lAckFilePath, false, new TaskLog());
			Assert.Equal("None", lAck.GetAttributeStringValue("state"));
			Assert.Equal("Stopped_User", lAck.GetAttributeStringValue("status"));
		}
	}
}
