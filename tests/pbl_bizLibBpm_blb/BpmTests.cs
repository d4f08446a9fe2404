/*
 * Tests pbl_bizLibBpm_blb classes. A test library, bpmtest, supplies a script word Next whose
 * static counter drives the While task's condition. NewExecutor builds a universe holding that
 * library plus BPM_Generic, with a BusinessTaskExecutor over it. The tests save and reload an
 * execution order and a design workflow, check how action profiles clone, name themselves and feed
 * a task log, and run the While task through the executor both by unique name and as an object.
 * NextCalls is shared static state, so each test that counts calls resets it to 0 first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using cor_runtime_wdl.application.actions;
using cor_runtime_wdl.business.universe;
using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibBpm_blb.classes.tasks.runtime;
using pbl_bizLibBpm_blb.classes.workflows.definition;
using pbl_bizLibBpm_blb.classes.workflows.design;
using pbl_bizLibBpm_blb.tasks;
using raldelio.business.libraries;
using raldelio.business.tasks;
using raldelio.data.context;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.system.script;
using raldelio.system.tasks;
using raldelio.system.tracking;
using Xunit;

namespace Tests.script
{
	/// <summary>The script words of the test library "bpmtest".</summary>
	public static class ScriptDefinition_bpmtest
	{
		/// <summary>
		/// The word only increments this counter; tests reset it before counting.
		/// </summary>
		public static int NextCalls;

		/// <summary>%FALSE() for the first two calls, then %TRUE().</summary>
		public static string Fun_Next(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord)
		{
			NextCalls++;
			// Calls 1 and 2 give %FALSE() and call 3 gives %TRUE(), so a loop on #Next() evaluates
			// its condition three times.
			return NextCalls < 3 ? "%FALSE()" : "%TRUE()";
		}
	}
}

namespace Tests.pbl_bizLibBpm_blb
{
	public class BpmTestLibrary : DynamicBusinessLibrary
	{
		public BpmTestLibrary()
		{
			Name = "bpmtest";
			AssemblyName = "Tests";
			Assembly = typeof(BpmTestLibrary).Assembly;
			// Next takes exactly zero parameters, and its method name is Fun_Next.
			myScriptWords.Add(new DynamicScriptWordKey() { Name = "Next", Id = "Next" }, new DynamicScriptWord() { UniqueName = "Next", Name = "Next", MethodName = "Fun_Next", BusinessLibraryName = "bpmtest", MinParameterNumber = 0, MaxParameterNumber = 0 });
		}

		/// <summary>
		/// Builds an attribute of carrier kind Data, the plain input kind used for task properties
		/// below.
		/// </summary>
		public static ObjectAttribute DataAttribute(string aName, string aValue)
		{
			return new ObjectAttribute(aName, aValue) { InformationCarrierKind = InformationCarrier.InformationCarrierKind.Data };
		}
	}

	public class BpmTests
	{
		private static string NewPath(string aFileName)
		{
			// Each call gives a path inside a new GUID-named folder that is not created here, so
			// the Save and SaveXml calls that use it must create it.
			return Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"), aFileName);
		}

		private static BusinessTaskExecutor NewExecutor(out RuntimeBusinessUniverse aUniverse)
		{
			// The universe goes out through the parameter because the design test needs it without
			// the executor.
			aUniverse = new RuntimeBusinessUniverse();
			aUniverse.AddLibrary(new BpmTestLibrary());
			// 009's library "BPM_Generic" (its tasks) as the application loads it from its lib folder
			aUniverse.AddLibrary(RuntimeBusinessUniverse.CreateBusinessLibrary(AppDomain.CurrentDomain, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", "BPM_Generic")));
			// The interpreter and the executor each get their own new DataContext.
			return new BusinessTaskExecutor(new ScriptInterpreter(aUniverse, new DataContext()), null, aUniverse, new DataContext());
		}

		[Fact]
		public void OrderFileSavesAndLoadsWithCheck()
		{
			string lFilePath = NewPath("order.ord");
			BpmActionExecutionOrder lOrder = new BpmActionExecutionOrder() { Priority = ActionPriority.Low, Owner = "me", EngineInstanceName = "engine1" };
			lOrder.ProjectReference = new InformationReference();
			// The profile wraps a business task that has only a unique name; after reload its kind
			// is BusinessTask, taken from that task.
			lOrder.UserActionProfile = new BpmActionProfile(new BusinessTask() { UniqueName = "Bpm_Conditional_While" }) { Name = "P1" };
			Assert.False(lOrder.Save(lFilePath).HasTaskErrorsOrExceptionsOrWarnings());

			TaskLog lTaskLog = new TaskLog();
			BpmActionExecutionOrder lLoaded = BpmActionExecutionOrder.Load(lFilePath, true, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal(ActionPriority.Low, lLoaded.Priority);
			Assert.Equal("engine1", lLoaded.EngineInstanceName);
			Assert.Equal("Bpm_Conditional_While", lLoaded.UserActionProfile.BusinessTask.UniqueName);
			Assert.Equal(BpmActionProfile.ProfileKind.BusinessTask, lLoaded.UserActionProfile.Kind);

			// A missing file gives null and an error; a log that already holds an error stops the load.
			TaskLog lMissingLog = new TaskLog();
			Assert.Null(BpmActionExecutionOrder.Load(lFilePath + ".none", false, lMissingLog));
			Assert.True(lMissingLog.HasTaskErrors());
			Assert.Null(BpmActionExecutionOrder.Load(lFilePath, false, lMissingLog));
		}

		[Fact]
		public void ActionProfilesStatementsAndTriggers()
		{
			Workflow lWorkflow = new Workflow() { Name = "Flow" };
			BpmAction lAction = new BpmAction(new BpmActionProfile(lWorkflow), new BpmActionTrigger(BpmActionTrigger.ActionTriggerKind.Business));
			Assert.Equal(BpmActionProfile.ProfileKind.Workflow, lAction.ActionProfile.Kind);
			Assert.False(lAction.IsConfigurable());
			// A workflow profile is not configurable and treats null inputs as compatible.
			Assert.True(lAction.HasCompatibleInputs(null));
			Assert.Equal(BpmActionTrigger.ActionTriggerKind.Business, lAction.ActionTrigger.Clone().Kind);

			BpmActionProfile lClone = lAction.ActionProfile.Clone();
			// The clone points at the same Workflow object but gets its own Id.
			Assert.Same(lWorkflow, lClone.Workflow);
			Assert.NotEqual(lAction.ActionProfile.Id, lClone.Id);

			BpmActionProfileStatement lStatement = new BpmActionProfileStatement(lAction.Id);
			lStatement.AddProfile(new BpmActionProfile() { Name = "Profile 1" });
			lStatement.AddProfile(new BpmActionProfile() { Name = "Profile 3" });
			// A second Profile 1 is refused, so two profiles remain.
			lStatement.AddProfile(new BpmActionProfile() { Name = "Profile 1" });
			Assert.Equal(2, lStatement.Profiles.Count);
			// With Profile 1 and Profile 3 taken, the first free number is 2.
			Assert.Equal("Profile 2", lStatement.GenerateActionProfileName());
			Assert.Same(lStatement.Profiles[1], lStatement.GetProfileWithId(lStatement.Profiles[1].Id));

			// The log's task takes the business task, titled by the profile.
			BpmActionProfile lTaskProfile = new BpmActionProfile(new BusinessTask() { Name = "T" });
			lTaskProfile.Title.SetValue("Nightly");
			TaskLog lTaskLog = new TaskLog();
			lTaskProfile.UpdateTaskLog(lTaskLog);
			Assert.Equal("Nightly", lTaskLog.Task.Title.GetLabel("*"));
		}

		[Fact]
		public void BusinessTaskRunsThroughTheExecutor()
		{
			RuntimeBusinessUniverse lUniverse;
			BusinessTaskExecutor lExecutor = NewExecutor(out lUniverse);

			// By unique name: the task is made from the library, its plain input reaches its property,
			// Process loops on the condition until the script gives %TRUE(), and the output takes the
			// property's value into the caller's list.
			Tests.script.ScriptDefinition_bpmtest.NextCalls = 0;
			List<ObjectAttribute> lOutputs = new List<ObjectAttribute>();
			// The input name Condition matches the task's Condition property; with Next giving
			// false twice, the loop evaluates it three times before finishing.
			TaskLog lTaskLog = lExecutor.Execute("Bpm_Conditional_While", new List<ObjectAttribute>() { BpmTestLibrary.DataAttribute("Condition", "#Next()") }, lOutputs);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptions());
			Assert.Equal(3, Tests.script.ScriptDefinition_bpmtest.NextCalls);
			// Exactly one output, ConditionValue, is added to the list and holds %TRUE().
			Assert.Equal("ConditionValue", Assert.Single(lOutputs).Name);
			Assert.Equal("%TRUE()", lOutputs[0].GetStringValue());
			Assert.Equal(Task.TaskExecutionStatus.Completed, lTaskLog.Task.Status);

			// A task object: an unknown word in its condition is an error that stops it.
			Bpm_Conditional_While lTask = new Bpm_Conditional_While() { Condition = "#Unknown()" };
			lTaskLog = lExecutor.Execute(lTask, new List<ObjectAttribute>(), null);
			Assert.True(lTaskLog.HasTaskErrors());
			// The status is read from the task object itself, which the executor updates.
			Assert.Equal(Task.TaskExecutionStatus.Stopped_Error, lTask.Status);

			// An input without a matching property stops the run before Process.
			Tests.script.ScriptDefinition_bpmtest.NextCalls = 0;
			Bpm_Conditional_While lBadTask = new Bpm_Conditional_While() { Condition = "#Next()" };
			ObjectAttribute lBadInput = new ObjectAttribute("Missing", ObjectAttributeValueType.Object) { InformationCarrierKind = InformationCarrier.InformationCarrierKind.RepositoryFile };
			lTaskLog = lExecutor.Execute(lBadTask, new List<ObjectAttribute>() { lBadInput }, null);
			Assert.True(lTaskLog.HasTaskErrors());
			// NextCalls staying at 0 shows the condition was never evaluated.
			Assert.Equal(0, Tests.script.ScriptDefinition_bpmtest.NextCalls);
			Assert.Equal(Task.TaskExecutionStatus.Stopped_Error, lBadTask.Status);
		}

		[Fact]
		public void DesignWorkflowSavesAndLoads()
		{
			RuntimeBusinessUniverse lUniverse;
			// Called only to fill lUniverse; the executor it returns is discarded.
			NewExecutor(out lUniverse);
			DesignWorkflow lDesign = new DesignWorkflow() { Name = "Design1" };
			DesignWorkflowActivity lBegin = new DesignWorkflowActivity(lDesign, DesignWorkflowActivity.DesignWorkflowActivityKind.Begin, lUniverse);
			DesignWorkflowActivity lWhile = new DesignWorkflowActivity(lDesign, DesignWorkflowActivity.DesignWorkflowActivityKind.While, lUniverse);
			lBegin.GetWorkflowActivity().Name = "A1";
			lWhile.GetWorkflowActivity().Name = "A2";
			// Links go by name: A1 lists A2 as its successor, and that is how
			// GetPredecessorDesignActivities finds A1 for the While activity.
			lBegin.SuccessorActivityNames.Add("A2");
			lDesign.AddDesignActivity(lBegin);
			lDesign.AddDesignActivity(lWhile);
			Assert.Equal(WorkflowActivity.WorkflowActivityKind.While, lWhile.GetWorkflowActivity().ActivityKind);
			// A While activity comes with one input and one output.
			Assert.Single(lWhile.Inputs);
			Assert.Single(lWhile.Outputs);
			Assert.Equal(new[] { lBegin }, lDesign.GetPredecessorDesignActivities(lWhile));

			string lFilePath = NewPath("design.wkd");
			Assert.True(lDesign.SaveXml(lFilePath));
			TaskLog lTaskLog = new TaskLog();
			// After the reload, the activity kind and the name-based predecessor link must both
			// come back.
			DesignWorkflow lLoaded = DesignWorkflow.Load(lFilePath, true, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal("Design1", lLoaded.Name);
			DesignWorkflowActivity lLoadedWhile = lLoaded.GetDesignActivityWithName("A2");
			Assert.Equal(WorkflowActivity.WorkflowActivityKind.While, lLoadedWhile.GetWorkflowActivity().ActivityKind);
			Assert.Equal("A1", lLoaded.GetPredecessorDesignActivities(lLoadedWhile)[0].GetName());
		}
	}
}
