/*
 * Checks that a workflow definition keeps its name, states and begin activity through an XML save
 * and load, and that a design workflow holds its activity inputs, finds states by name, reloads
 * from both file and string, and yields configuration statements for a plain workflow. Files go
 * under a new GUID folder in the temp directory, so separate runs never share a file. Each load
 * writes to a TaskLog that must end with no errors, exceptions or warnings. The second test reads
 * the BPM_Generic library from the build output, because the While activities and the
 * Bpm_Conditional_While check rely on it.
 */
using System;
using System.IO;
using cor_runtime_wdl.business.universe;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using pbl_bizLibBpm_blb.classes.workflows.design;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.tracking;
using Xunit;

namespace Tests.pbl_bizLibBpm_blb
{
	public class WorkflowTests
	{
		[Fact]
		public void WorkflowDefinitionSavesAndLoadsWithCheck()
		{
			// Nothing here creates the GUID folder, so the assert on SaveXml only passes if the
			// save makes the missing folders itself.
			string lFilePath = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"), "flow.wkf");
			Workflow lWorkflow = new Workflow();
			lWorkflow.Name = "Flow1";
			WorkflowActivity lBegin = lWorkflow.SequenceBranch.AddBeginActivity();
			lWorkflow.AddState(new WorkflowState(lWorkflow) { Name = "Done" });
			Assert.True(lWorkflow.SaveXml(lFilePath));

			TaskLog lTaskLog = new TaskLog();
			// Problems found while loading go to lTaskLog, which the next assert requires to be
			// free of errors, exceptions and warnings.
			Workflow lLoaded = Workflow.Load(lFilePath, true, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal("Flow1", lLoaded.Name);
			Assert.NotNull(lLoaded.GetStateWithName("Done"));
			// The loaded state points back at the loaded workflow, not at the one that was saved,
			// so the back reference is set again on load.
			Assert.Same(lLoaded, lLoaded.GetStateWithName("Done").Workflow);
			// The begin activity is looked up by the name it got when it was added, showing that
			// both its name and its kind survive the round trip.
			Assert.Equal(WorkflowActivity.WorkflowActivityKind.Begin, lLoaded.GetActivityWithName(lBegin.Name).ActivityKind);
		}

		[Fact]
		public void DesignInputsStatesConfigurationKindsAndNewWorkflowIndex()
		{
			RuntimeBusinessUniverse lUniverse = new RuntimeBusinessUniverse();
			// The library is read from lib/BPM_Generic under the test's base directory; the
			// Bpm_Conditional_While task checked below comes from it.
			lUniverse.AddLibrary(RuntimeBusinessUniverse.CreateBusinessLibrary(AppDomain.CurrentDomain, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", "BPM_Generic")));
			DesignWorkflow lDesign = new DesignWorkflow();
			DesignWorkflowActivity lWhile = new DesignWorkflowActivity(lDesign, DesignWorkflowActivity.DesignWorkflowActivityKind.While, lUniverse);
			lDesign.AddDesignActivity(lWhile);
			// The two While activities together give two inputs and two outputs.
			lDesign.AddDesignActivity(new DesignWorkflowActivity(lDesign, DesignWorkflowActivity.DesignWorkflowActivityKind.While, lUniverse));
			// The design's inputs are the activities' own copies: a value set on one leaves the library's task as it was.
			Assert.Equal(2, lDesign.GetDesignElements(DesignWorkflowElement.DesignWorkflowElementKind.DesignActivityInput).Count);
			Assert.Equal(2, lDesign.GetDesignElements(DesignWorkflowElement.DesignWorkflowElementKind.DesignActivityOutput).Count);
			lWhile.Inputs[0].GetWorkflowActivityInput().SetValue("#Next()");
			// The first input element the design lists is the same object that the first
			// activity's first input wraps, not a copy of it.
			Assert.Same(lWhile.Inputs[0].WorkflowObject, lDesign.GetDesignElements(DesignWorkflowElement.DesignWorkflowElementKind.DesignActivityInput)[0]);
			Assert.Empty(lUniverse.GetBusinessTaskWithUniqueName("Bpm_Conditional_While").Inputs[0].Values);

			DesignWorkflowState lState = new DesignWorkflowState(lDesign);
			lState.GetWorkflowState().Name = "Done";
			lDesign.AddDesignState(lState);
			// The lookup uses "done" while the name is "Done", so state names match without regard
			// to case.
			Assert.Same(lState, lDesign.GetDesignStateWithName("done"));
			lDesign.RemoveState("Done");
			Assert.Empty(lDesign.DesignStates);

			// A saved design passes the design schemas, from its file and as a string, and its file is let go.
			string lDesignPath = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"), "design.wkd");
			Assert.True(lDesign.SaveXml(lDesignPath));
			TaskLog lDesignLog = new TaskLog();
			Assert.Equal(2, DesignWorkflow.Load(lDesignPath, true, lDesignLog).DesignActivities.Count);
			// Opening the file with FileShare.None would throw if the load above still held it
			// open.
			File.Open(lDesignPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			// The string load reads the same XML as text and must also find two activities; both
			// loads write to one log, which is checked once afterwards.
			Assert.Equal(2, DesignWorkflow.LoadFromXmlString(File.ReadAllText(lDesignPath), true, lDesignLog).DesignActivities.Count);
			Assert.False(lDesignLog.HasTaskErrorsOrExceptionsOrWarnings());

			// A new workflow's branch finds its activities; configuration statements tag inputs and outputs by kind.
			Workflow lWorkflow = new Workflow();
			WorkflowActivity lBegin = lWorkflow.SequenceBranch.AddBeginActivity();
			// In a new workflow's sequence branch the begin activity sits at index 0.
			Assert.Equal(0, lWorkflow.SequenceBranch.GetActivityIndex(lBegin.Name));
			// Both attributes are required for configuration and offer the csv format; the
			// settings read next hold one statement for the input and then one for the output.
			lBegin.AddInput(new ObjectAttribute() { ConfigurationRequirementLevel = InformationRequirementLevel.Required, AvailableInformationFormatUniqueNames = { "csv" } });
			lBegin.AddOutput(new ObjectAttribute() { ConfigurationRequirementLevel = InformationRequirementLevel.Required, AvailableInformationFormatUniqueNames = { "csv" } });
			ConfigurationDefinition lSettings = lWorkflow.GetConfigurationSettings();
			Assert.Equal(new[] { "ActivityInput", "ActivityOutput" }, lSettings.InformationConfigurationStatements.ConvertAll(lStatement => lStatement.TargetKind));
			// Applying the settings that were just read back must report no task errors.
			Assert.False(lWorkflow.ApplyConfigurationSettings(lSettings).HasTaskErrors());
		}
	}
}
