/*
 * Repeatedly runs the Condition script until its result stops being %FALSE(), merging each run's
 * log into the task log, then declares the task completed or stopped by error.
 */
using System;
using RuntimeBusinessObjects = pbl_bizLibBpm_blb.classes.tasks.runtime;

namespace pbl_bizLibBpm_blb.tasks
{
	public class Bpm_Conditional_While : RuntimeBusinessObjects.RuntimeBusinessTask
	{
		private string _condition = "";
		/// <summary>
		/// This default makes Process run the script at least once.
		/// </summary>
		private string _conditionvalue = "%False()";
		
		public string Condition {
			get {
				return _condition;
			}
			set {
				_condition = value;
			}
		}

		public string ConditionValue {
			get {
				return _conditionvalue;
			}
			set {
				_conditionvalue = value;
			}
		}
		
		protected override void Process(ref raldelio.system.tracking.TaskLog aTaskLog)
		{
			base.Process(ref aTaskLog);
			
			// Compared upper-cased, so %false() also loops, while a result such as %TRUE() ends
			// the loop.
			while (_conditionvalue.ToUpper() == "%FALSE()") {
				string scriptResult;
				raldelio.system.tracking.TaskLog Log = myExecutionScriptInterpreter.Interpret(_condition, out scriptResult, null);
				aTaskLog.AddTaskResults(Log);
				_conditionvalue = scriptResult.ToUpper();
			}
			// Any error logged so far, including by the script runs, decides the outcome.
			if (aTaskLog.HasTaskErrorsOrExceptions()) aTaskLog.Declare_ExecutionStopByError();
			else aTaskLog.Declare_ExecutionCompletion();
				
			return;
		}
	}
}
