using System;
using System.IO;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using raldelio.system.tracking;
using Xunit;

namespace Tests.pbl_bizLibBpm_blb
{
	public class WorkflowTests
	{
		[Fact]
		public void WorkflowDefinitionSavesAndLoadsWithCheck()
		{
			string lFilePath = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"), "flow.wkf");
			Workflow lWorkflow = new Workflow();
			lWorkflow.Name = "Flow1";
			WorkflowActivity lBegin = lWorkflow.SequenceBranch.AddBeginActivity();
			lWorkflow.AddState(new WorkflowState(lWorkflow) { Name = "Done" });
			Assert.True(lWorkflow.SaveXml(lFilePath));

			TaskLog lTaskLog = new TaskLog();
			Workflow lLoaded = Workflow.Load(lFilePath, true, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal("Flow1", lLoaded.Name);
			Assert.NotNull(lLoaded.GetStateWithName("Done"));
			Assert.Same(lLoaded, lLoaded.GetStateWithName("Done").Workflow);
			Assert.Equal(WorkflowActivity.WorkflowActivityKind.Begin, lLoaded.GetActivityWithName(lBegin.Name).ActivityKind);
		}
	}
}
