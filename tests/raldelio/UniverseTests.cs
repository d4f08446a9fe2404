/*
 * Registers a small script library and universe, then checks what the scripting and data layers do
 * with them. TestLibrary adds three script words (Upper, Join, Table) and a sub-word Field under
 * Table, plus one business task and one information kind. The universe resolves each word to a
 * static method of ScriptDefinition_testlib by its MethodName. UniverseTests looks these items up
 * by unique name, runs scripts through ScriptInterpreter, and checks data expressions, attribute
 * scripts, task repair and cloning, and saving and reloading a DataContext.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using raldelio.business.context;
using raldelio.business.entities;
using raldelio.business.libraries;
using raldelio.business.tasks;
using raldelio.business.universe;
using raldelio.data.context;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tracking;
using Xunit;

namespace Tests.script
{
	/// <summary>The script words of the test library "testlib".</summary>
	public static class ScriptDefinition_testlib
	{
		/// <summary>
		/// Strips the quotes from the single argument with StringParser.GetValueFromText, then
		/// upper-cases it, so #Upper("a") gives "A". The interpreter tests expect a bare argument
		/// such as y to give "Y" as well.
		/// </summary>
		public static string Fun_Upper(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aValue)
		{
			return StringParser.GetValueFromText(aValue).ToUpper();
		}

		/// <summary>
		/// Join is registered with repeated parameters, so its arguments arrive already evaluated
		/// in one array. In the interpreter test they are "A", "T.ID" and "b", which join to
		/// "A+T.ID+b".
		/// </summary>
		public static string Fun_Join(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string[] someValues)
		{
			return string.Join("+", someValues);
		}

		/// <summary>
		/// The object returned here becomes the word's VariableValue, which a chained sub-word
		/// reads through ParentScriptWord; %Table("T") yields "T".
		/// </summary>
		public static object Var_Table(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aName)
		{
			return StringParser.GetValueFromText(aName);
		}

		/// <summary>
		/// Prefixes the parent word's value, so %Table("T")-&gt;%Field("ID") gives "T.ID".
		/// </summary>
		public static string Var_Table_Field(DataContext aDataContext, Hashtable someInterpretationVariables, DynamicScriptWord aScriptWord, string aName)
		{
			return aScriptWord.ParentScriptWord.VariableValue + "." + StringParser.GetValueFromText(aName);
		}
	}
}

namespace Tests.raldelio
{
	public class TestLibrary : DynamicBusinessLibrary
	{
		public TestLibrary()
		{
			Name = "testlib";
			AssemblyName = "Tests";
			Assembly = typeof(TestLibrary).Assembly;
			// Upper takes exactly one parameter, so the interpreter test expects #Upper(a, b) to
			// log an error.
			AddWord(myScriptWords, "Upper", "Fun_Upper", 1, 1, false);
			// Join accepts 1 to 9 parameters and is marked repeated, which matches the string[]
			// parameter of Fun_Join.
			AddWord(myScriptWords, "Join", "Fun_Join", 1, 9, true);
			DynamicScriptWord lTable = AddWord(myScriptWords, "Table", "Var_Table", 1, 1, false);
			// Field goes into Table's SubScriptWords rather than the library's top-level words, so
			// scripts reach it through the "->" chain after Table. The universe still finds it by
			// unique name ("field" in the lookup test).
			AddWord(lTable.SubScriptWords, "Field", "Var_Table_Field", 1, 1, false);
			// ClassName names TestLibrary itself, so the lookup test expects GetBusinessObjectType
			// for this task to return typeof(TestLibrary).
			myBusinessTasks.Add(new BusinessTask() { UniqueName = "test$task", Name = "Task", ClassName = "Tests.raldelio.TestLibrary,Tests" });
			myInformationKinds.Add(new InformationKind() { UniqueName = "test$kind" });
		}

		/// <summary>
		/// The key uses the word's name for both Name and Id. Dictionary.Add throws if the same
		/// name is added twice to one collection.
		/// </summary>
		private static DynamicScriptWord AddWord(Dictionary<DynamicScriptWordKey, DynamicScriptWord> someWords, string aName, string aMethodName, int aMin, int aMax, bool aIsRepeated)
		{
			DynamicScriptWord lWord = new DynamicScriptWord() { UniqueName = aName, Name = aName, MethodName = aMethodName, BusinessLibraryName = "testlib", MinParameterNumber = aMin, MaxParameterNumber = aMax, IsRepeatedParameters = aIsRepeated };
			someWords.Add(new DynamicScriptWordKey() { Name = aName, Id = aName }, lWord);
			return lWord;
		}
	}

	public class TestUniverse : BusinessUniverse
	{
		public TestUniverse()
		{
			myAppDomain = System.AppDomain.CurrentDomain;
			AddLibrary(new TestLibrary());
		}
	}

	public class UniverseTests
	{
		[Fact]
		public void UniverseFindsTheLibraryItemsByUniqueName()
		{
			TestUniverse lUniverse = new TestUniverse();
			// Items are registered in lower case, so these lookups show that library and task
			// names match regardless of case.
			Assert.NotNull(lUniverse.GetLibrary("TESTLIB"));
			Assert.NotNull(lUniverse.GetBusinessTaskWithUniqueName("TEST$TASK"));
			Assert.NotNull(lUniverse.GetInformationKindWithUniqueName("test$kind"));
			Assert.NotNull(lUniverse.GetScriptWordWithUniqueName("field"));
			Assert.Equal(typeof(Tests.script.ScriptDefinition_testlib), lUniverse.GetScriptWordDefinitinonClassType("testlib"));
			Assert.Equal(typeof(TestLibrary), lUniverse.GetBusinessObjectType(BasicBusinessEntity.Task, "test$task"));
		}

		[Fact]
		public void InterpreterRunsNestedChainedAndRepeatedWords()
		{
			ScriptInterpreter lInterpreter = new ScriptInterpreter(new TestUniverse(), new DataContext());
			string lResult;
			// The result keeps the text around the words ("x="). It evaluates nested, chained and
			// repeated words: Upper gives "A", Table and Field give "T.ID", and the bare b stays
			// "b".
			TaskLog lLog = lInterpreter.Interpret("x=#Join(#Upper(\"a\"), %Table(\"T\")->%Field(\"ID\"), b)", out lResult, null);
			Assert.False(lLog.HasTaskErrorsOrExceptions());
			Assert.Equal("x=A+T.ID+b", lResult);
			// a bracket inside quotes opens no group
			lInterpreter.Interpret("#Upper(\"f(x\") and #Upper(y)", out lResult, null);
			// The quoted "f(x" is passed whole to Upper, and the text between the two words is
			// copied unchanged.
			Assert.Equal("F(X and Y", lResult);
			// Evaluate returns a typed value, not a string, so %TRUE() is compared with the
			// boolean true.
			Assert.Equal(true, lInterpreter.Evaluate("%TRUE()", null, null));
		}

		[Fact]
		public void InterpreterLogsUnknownWordsAndWrongParameterNumbers()
		{
			ScriptInterpreter lInterpreter = new ScriptInterpreter(new TestUniverse(), new DataContext());
			string lResult;
			// An unknown word logs an error and is left in the result exactly as written.
			Assert.True(lInterpreter.Interpret("#Nothing(1)", out lResult, null).HasTaskErrors());
			Assert.Equal("#Nothing(1)", lResult);
			Assert.True(lInterpreter.Interpret("#Upper(a, b)", out lResult, null).HasTaskErrors());
		}

		[Fact]
		public void DataExpressionsAndAttributesRunTheirScripts()
		{
			ScriptInterpreter lInterpreter = new ScriptInterpreter(new TestUniverse(), new DataContext());
			DataExpression lExpression = new DataExpression("=#Upper(\"abc\")");
			// The leading "=" marks a script. Asking for the Literal value with an interpreter
			// runs the script, while asking for the Script kind returns its text without the "=".
			Assert.Equal("ABC", lExpression.GetValue(DataExpressionKind.Literal, lInterpreter, null));
			Assert.Equal("#Upper(\"abc\")", lExpression.GetValue(DataExpressionKind.Script, null));

			ObjectAttribute lAttribute = new ObjectAttribute("Code", "#Upper(\"x\")");
			// The attribute stores the script text as its string value, and only GetValue with the
			// Script kind and an interpreter runs it.
			Assert.Equal("#Upper(\"x\")", lAttribute.GetStringValue());
			Assert.Equal("X", lAttribute.GetValue(DataExpressionKind.Script, lInterpreter, null));
		}

		[Fact]
		public void BusinessTaskRepairsFromItsDefinitionAndBecomesATask()
		{
			BusinessTask lDefinition = new BusinessTask() { UniqueName = "test$task" };
			lDefinition.Inputs.Add(new ObjectAttribute("Input", "default"));
			lDefinition.Outputs.Add(new ObjectAttribute("Output", ObjectAttributeValueType.Text));
			BusinessTask lTask = new BusinessTask();
			lTask.Inputs.Add(new ObjectAttribute("Obsolete", "x"));

			// Repair takes the definition's UniqueName, drops inputs the definition lacks
			// ("Obsolete") and adds those it has.
			lTask.Repair(lDefinition);
			Assert.Equal("test$task", lTask.UniqueName);
			Assert.Null(lTask.GetInputWithName("Obsolete"));
			Assert.NotNull(lTask.GetInputWithName("Input"));
			Assert.NotNull(lTask.GetOutputWithName("Output"));

			// The clone's input is changed and the original must keep "default", so Clone gives
			// the clone inputs of its own. ToTask keeps the input values.
			BusinessTask lClone = lTask.Clone();
			lClone.GetInputWithName("Input").SetValue("changed");
			Assert.Equal("default", lTask.GetInputWithName("Input").GetStringValue());
			Assert.Equal("default", lTask.ToTask().GetInputWithName("Input").GetStringValue());
		}

		[Fact]
		public void DataContextKeepsElementsByPersistenceAndSavesThem()
		{
			DataContext lContext = new DataContext();
			// Only the Temporary element is dropped by ClearTemporaryElements. The element merged
			// in from lOther must survive the save and load.
			lContext.AddDynamicElement("%X()", "Data", "kept", InformationPersistenceLevel.Persistent);
			lContext.AddDynamicElement("%Y()", "Data", "dropped", InformationPersistenceLevel.Temporary);
			DataContext lOther = new DataContext();
			lOther.AddDynamicElement("%Z()", "Data", "merged", InformationPersistenceLevel.Persistent);
			lContext.Merge(lOther);
			lContext.ClearTemporaryElements();
			Assert.Null(lContext.GetDynamicElement("%Y()", "Data"));

			// A GUID file name keeps runs from sharing a saved context file.
			string lPath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".ctx");
			Assert.True(lContext.Save(lPath));
			TaskLog lLog = new TaskLog();
			DataContext lLoaded = DataContext.Load(lPath, ref lLog);
			Assert.Equal("kept", lLoaded.GetDynamicElement("%X()", "Data"));
			Assert.Equal("merged", lLoaded.GetDynamicElement("%Z()", "Data"));
			// The new object is discarded. The test then removes "Orders" from lLoaded and expects
			// the lookup to return null.
			new BusinessDataContext("Orders", lLoaded);
			lLoaded.RemoveBusinessDataContext("Orders");
			Assert.Null(lLoaded.GetBusinessDataContext("Orders"));
		}
	}
}
