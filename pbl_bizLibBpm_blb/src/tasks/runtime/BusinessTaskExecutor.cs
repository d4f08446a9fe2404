/*
 * Runs business tasks against the script interpreter, dynamic database connection manager,
 * business universe and data context that the constructor stores. Callers either pass a ready
 * runtime task or a task identifier, which is resolved through the universe into a new runtime
 * instance. Every path ends in a four-argument ref overload that declares execution start on a
 * task log, feeds inputs and outputs into the task, runs it, then replaces the caller's output
 * list with the task's outputs. On the identifier path, lookup, instantiation and run failures are
 * recorded as high-criticality log errors instead of being thrown.
 */
using System;
using System.Collections.Generic;
using raldelio;
using raldelio.data.context;
using raldelio.data.objects;
using raldelio.system.tracking;
using raldelio.system.tasks;
using raldelio.system.script;
using cor_bizLibDatabase_blb.connectionKinds;
using raldelio.business.universe;
using raldelio.business.tasks;
using raldelio.business.entities;
using cor_runtime_wdl.business.universe;

namespace pbl_bizLibBpm_blb.classes.tasks.runtime
{
	public class BusinessTaskExecutor
	{
		/// <summary>
		/// These four are kept for the executor's lifetime and handed to every task run; nothing
		/// here reassigns them after construction.
		/// </summary>
		ScriptInterpreter scriptInterpreter = null;
		DynamicDbConnectionManager dynamicDbConnectionManager = null;
		RuntimeBusinessUniverse runtimeBusinessUniverse = null;
		DataContext dataContext = null;

		public BusinessTaskExecutor(ScriptInterpreter aScriptInterpreter, DynamicDbConnectionManager aDynamicDbConnectionManager, RuntimeBusinessUniverse aRuntimeBusinessUniverse, DataContext aDataContext)
		{
			scriptInterpreter = aScriptInterpreter;
			dynamicDbConnectionManager = aDynamicDbConnectionManager;
			runtimeBusinessUniverse = aRuntimeBusinessUniverse;
			dataContext = aDataContext;
		}

		public TaskLog Execute(RuntimeBusinessTask aRuntimeBusinessTask, List<ObjectAttribute> someInputs, List<ObjectAttribute> someOutputs)
		{
			TaskLog outputTaskLog = new TaskLog();

			Execute(aRuntimeBusinessTask, someInputs, someOutputs, ref outputTaskLog);

			return outputTaskLog;
		}

		public TaskLog Execute(RuntimeBusinessTask aRuntimeBusinessTask)
		{
			TaskLog outputTaskLog = new TaskLog();

			// With no lists supplied, the callee creates a local output list that the caller never
			// sees, so results stay reachable only through the task object.
			Execute(aRuntimeBusinessTask, null, null, ref outputTaskLog);

			return outputTaskLog;
		}

		public TaskLog Execute(RuntimeBusinessTask aRuntimeBusinessTask, ref TaskLog aOutputTaskLog)
		{						
			// A null log passed here is replaced by a Manual-mode log inside the callee, and
			// because of ref that new log is what gets returned.
			Execute(aRuntimeBusinessTask, null, null, ref aOutputTaskLog);

			return aOutputTaskLog;
		}

		public void Execute(RuntimeBusinessTask aRuntimeBusinessTask, List<ObjectAttribute> someInputs, List<ObjectAttribute> someOutputs, ref TaskLog aOutputTaskLog)
		{
			// The overloads that build their own log pass a non-null one, so the Manual-mode
			// default only applies to callers passing null by ref.
			if (aOutputTaskLog == null)
			{ 
				aOutputTaskLog = new TaskLog(TaskLog.LogMode.Manual);
			}
			aOutputTaskLog.Declare_ExecutionStart();

			if (someOutputs == null) someOutputs = new List<ObjectAttribute>();
			
			// A null task still leaves a log with a declared start, but no error is added and the
			// caller's output list is untouched.
			if (aRuntimeBusinessTask == null) return;

			aRuntimeBusinessTask.SetBusinessUniverse(runtimeBusinessUniverse);
			aRuntimeBusinessTask.AddInputValues(someInputs);
			aRuntimeBusinessTask.AddOutputValues(someOutputs);

			if (aRuntimeBusinessTask != null)
				aRuntimeBusinessTask.Execute(ref aOutputTaskLog, scriptInterpreter, dynamicDbConnectionManager, dataContext);
			else
				aRuntimeBusinessTask.Execute(ref aOutputTaskLog, scriptInterpreter);

			// The caller's list receives the outputs.
			List<ObjectAttribute> lOutputs = new List<ObjectAttribute>(aRuntimeBusinessTask.Outputs);
			// The copy is taken before clearing because, if the task's Outputs and the caller's
			// list are the same instance, Clear would otherwise empty the source too.
			someOutputs.Clear();
			someOutputs.AddRange(lOutputs);
		}

		public TaskLog Execute(string aBusinessTaskId, List<ObjectAttribute> someInputs, List<ObjectAttribute> someOutputs)
		{
			TaskLog outputTaskLog = new TaskLog();

			Execute(aBusinessTaskId, someInputs, someOutputs, ref outputTaskLog);

			return outputTaskLog;
		}

		public void Execute(string aBusinessTaskId, List<ObjectAttribute> someInputs, List<ObjectAttribute> someOutputs, ref TaskLog aOutputTaskLog)
		{
			if (aOutputTaskLog == null) 
			{
				aOutputTaskLog = new TaskLog(TaskLog.LogMode.Manual);
			}
			aOutputTaskLog.Declare_ExecutionStart();

			// Defaulting both lists lets the task updates and the final Clear run without null
			// checks; a list created here is invisible to the caller.
			if (someInputs == null) someInputs = new List<ObjectAttribute>();
			if (someOutputs == null) someOutputs = new List<ObjectAttribute>();

			if (runtimeBusinessUniverse == null)
			{
				aOutputTaskLog.AddTaskError("Could not retrieve the business task as no dynamic business library is defined.", TaskResult.TaskResultCriticality.High, "", "Could not retrieve Business task (Id='" + aBusinessTaskId + "') not found as no dynamic business library is defined.", "BUSINESSTASKEXECUTIONERROR_BUSINESSTASKNOTFOUND");
				return;
			}				

			// The identifier is matched against unique task names, not class names.
			BusinessTask bizTask = runtimeBusinessUniverse.GetBusinessTaskWithUniqueName(aBusinessTaskId, null);

			if (bizTask == null)
			{
				aOutputTaskLog.AddTaskError("Could not retrieve the business task in the dynamic business library.", TaskResult.TaskResultCriticality.High, "", "Could not retrieve Business task (Id='" + aBusinessTaskId + "') in the dynamic business library.", "BUSINESSTASKEXECUTIONERROR_BUSINESSTASKNOTFOUND");
				return;
			}

			try
			{
				// The cast throws if the universe returns another type, ending in the catch below;
				// a null result passes the cast and is handled next.
				RuntimeBusinessTask runtimeBizTask = (RuntimeBusinessTask)runtimeBusinessUniverse.CreateBusinessObjectInstance(Constants.BusinessEntityVariableTypes.Runtime, bizTask.UniqueName);
				if (runtimeBizTask == null)
				{
					aOutputTaskLog.AddTaskError("Could not instantiate business task.", TaskResult.TaskResultCriticality.High, "", "Business task (Business library Id='" + bizTask.BusinessLibraryName + "; Class name='" + bizTask.ClassName + "') not found.", "BUSINESSTASKEXECUTIONERROR_BUSINESSTASKNOTFOUND");
					return;
				}
				
				// The definition is applied before inputs and non-value outputs are merged, and
				// the universe is attached last, just before the run.
				runtimeBizTask.Initialize(bizTask);
				runtimeBizTask.UpdateInputs(someInputs);
				runtimeBizTask.UpdateNonValueOutputs(someOutputs);
				runtimeBizTask.SetBusinessUniverse(runtimeBusinessUniverse);

				if (runtimeBizTask != null)
					runtimeBizTask.Execute(ref aOutputTaskLog, scriptInterpreter, dynamicDbConnectionManager, dataContext);
				else
					runtimeBizTask.Execute(ref aOutputTaskLog, scriptInterpreter);

				// The caller's list receives the outputs.
				List<ObjectAttribute> lOutputs = new List<ObjectAttribute>(runtimeBizTask.Outputs);
				someOutputs.Clear();
				someOutputs.AddRange(lOutputs);
			}
			catch (Exception e)
			{
				// Any exception from instantiation through the run is logged with its full text
				// under the not-found code and swallowed; if it happens before the copy, the
				// caller's list keeps its earlier contents.
				aOutputTaskLog.AddTaskError("Error occured while running the business task.", TaskResult.TaskResultCriticality.High, "", "Error occured while running the business task (Business library Id='" + bizTask.BusinessLibraryName + "';Class name='" + bizTask.ClassName + "'): " + e.ToString(), "BUSINESSTASKEXECUTIONERROR_BUSINESSTASKNOTFOUND");				
			}
		}
	}
}
