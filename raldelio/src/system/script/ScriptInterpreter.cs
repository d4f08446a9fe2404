using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using raldelio.business.universe;
using raldelio.data.context;
using raldelio.system.tracking;

namespace raldelio.system.script
{
	/// <summary>
	/// Runs scripts. A script is text in which words are replaced by their values, everything else
	/// being kept as written:
	/// #Name(p1, p2) is a function word and %Name(p1) a variable word; %A(..)->%B(..) runs B, a
	/// sub-word of A, with A as its parent, so B reads A's value. Parameters are separated by
	/// commas, trimmed, and are scripts themselves, so words nest; quoted text ("..") is kept with
	/// its quotes and is not run. %TRUE(), %FALSE() and %NULL() are literals and give themselves in
	/// upper case. Names are compared without regard to case.
	/// </summary>
	public class ScriptInterpreter
	{
		private BusinessUniverse myBusinessUniverse;

		private DataContext myDataContext;

		private List<string> myBusinessLibraryNames;

		public ScriptInterpreter(BusinessUniverse aBusinessUniverse, DataContext aDataContext)
		{
			this.myBusinessUniverse = aBusinessUniverse;
			this.myDataContext = aDataContext;
		}

		/// <summary>
		/// Sets the libraries whose words scripts may use; null stands for all the libraries of the
		/// universe.
		/// </summary>
		public void Load(List<string> someBusinessLibraryNames)
		{
			this.myBusinessLibraryNames = someBusinessLibraryNames;
		}

		/// <summary>
		/// A word that cannot be run (unknown, wrong parameter number, failing method) is logged and
		/// kept as written in the result. A null script gives "".
		/// </summary>
		public TaskLog Interpret(string aScript, out string aResult, Hashtable someInterpretationVariables)
		{
			TaskLog vTaskLog = new TaskLog();
			aResult = this.InterpretText(aScript ?? "", someInterpretationVariables, vTaskLog);
			return vTaskLog;
		}

		/// <summary>
		/// Interprets the script; a result of %TRUE() or %FALSE() gives a bool, any other the result
		/// text. The results are added to aTaskLog when it is given.
		/// </summary>
		public object Evaluate(string aScript, TaskLog aTaskLog, Hashtable someInterpretationVariables)
		{
			string vResult;
			TaskLog vTaskLog = this.Interpret(aScript, out vResult, someInterpretationVariables);
			if (aTaskLog != null)
			{
				aTaskLog.AddTaskResults(vTaskLog);
			}
			switch (vResult.Trim().ToUpper())
			{
				case "%TRUE()":
					return true;
				case "%FALSE()":
					return false;
			}
			return vResult;
		}

		private string InterpretText(string aText, Hashtable someInterpretationVariables, TaskLog aTaskLog)
		{
			string vResult = "";
			int vIndex = 0;
			while (vIndex < aText.Length)
			{
				if (aText[vIndex] == '"')
				{
					int vEnd = Math.Min(StringParser.GetIndexOfNextString(aText, "\"", vIndex + 1) + 1, aText.Length);
					vResult += aText.Substring(vIndex, vEnd - vIndex);
					vIndex = vEnd;
				}
				else if (ScriptInterpreter.GetWordBracketIndex(aText, vIndex) > 0)
				{
					vResult += this.InterpretWords(aText, ref vIndex, someInterpretationVariables, aTaskLog);
				}
				else
				{
					vResult += aText[vIndex];
					vIndex++;
				}
			}
			return vResult;
		}

		/// <summary>
		/// Runs the word at aIndex and the words chained after it with "->", and moves aIndex past
		/// them. Gives the last word's value as text.
		/// </summary>
		private string InterpretWords(string aText, ref int aIndex, Hashtable someInterpretationVariables, TaskLog aTaskLog)
		{
			int vStart = aIndex;
			DynamicScriptWord vScriptWord = null;
			bool vIsInterpreted = true;
			while (true)
			{
				int vOpen = ScriptInterpreter.GetWordBracketIndex(aText, aIndex);
				int vClose = Math.Min(StringParser.GetIndexOfNextString(aText, ")", vOpen + 1), aText.Length);
				string vName = aText.Substring(aIndex + 1, vOpen - aIndex - 1);
				List<string> vParameters = ScriptInterpreter.GetParameters(aText.Substring(vOpen + 1, vClose - vOpen - 1));
				aIndex = vClose + 1;
				if (vIsInterpreted)
				{
					vScriptWord = this.InterpretWord(vName, vParameters, vScriptWord, someInterpretationVariables, aTaskLog);
					vIsInterpreted = vScriptWord != null;
				}
				if (aIndex + 2 >= aText.Length || aText.Substring(aIndex, 2) != "->" || ScriptInterpreter.GetWordBracketIndex(aText, aIndex + 2) < 0)
				{
					break;
				}
				aIndex += 2;
			}
			if (!vIsInterpreted)
			{
				return aText.Substring(vStart, Math.Min(aIndex, aText.Length) - vStart);
			}
			return vScriptWord.VariableValue == null ? "" : vScriptWord.VariableValue.ToString();
		}

		/// <summary>
		/// Gives the word's run instance holding the value, or null when it cannot be run.
		/// </summary>
		private DynamicScriptWord InterpretWord(string aName, List<string> someParameters, DynamicScriptWord aParentScriptWord, Hashtable someInterpretationVariables, TaskLog aTaskLog)
		{
			string vUpperName = aName.ToUpper();
			if (aParentScriptWord == null && someParameters.Count == 0 && (vUpperName == "TRUE" || vUpperName == "FALSE" || vUpperName == "NULL"))
			{
				return new DynamicScriptWord { UniqueName = aName, VariableValue = "%" + vUpperName + "()" };
			}

			// A first word is searched in all the loaded libraries, sub-words included; a chained
			// word among the sub-words of the word before it.
			DynamicScriptWord vDictionaryScriptWord = null;
			if (aParentScriptWord == null)
			{
				vDictionaryScriptWord = this.myBusinessUniverse.GetScriptWordWithUniqueName(aName, this.myBusinessLibraryNames);
			}
			else
			{
				foreach (DynamicScriptWord vSubScriptWord in aParentScriptWord.SubScriptWords.Values)
				{
					if (vSubScriptWord.UniqueName != null && vSubScriptWord.UniqueName.ToUpper() == vUpperName)
					{
						vDictionaryScriptWord = vSubScriptWord;
						break;
					}
				}
			}
			if (vDictionaryScriptWord == null)
			{
				aTaskLog.AddTaskError("[SCRIPT_WORD_UNKNOWN] Script word '" + aName + "' is unknown.", TaskResult.TaskResultCriticality.High, "", "No loaded business library declares the script word '" + aName + "'" + (aParentScriptWord == null ? "" : " under '" + aParentScriptWord.UniqueName + "'") + ".");
				return null;
			}
			if (someParameters.Count < vDictionaryScriptWord.MinParameterNumber || (!vDictionaryScriptWord.IsRepeatedParameters && someParameters.Count > vDictionaryScriptWord.MaxParameterNumber))
			{
				aTaskLog.AddTaskError("[SCRIPT_WORD_PARAMETERNUMBER] Script word '" + aName + "' has a wrong parameter number.", TaskResult.TaskResultCriticality.High, "", "Script word '" + aName + "' got " + someParameters.Count + " parameter(s) and takes " + vDictionaryScriptWord.MinParameterNumber + (vDictionaryScriptWord.IsRepeatedParameters ? " or more." : " to " + vDictionaryScriptWord.MaxParameterNumber + "."));
				return null;
			}
			Type vDefinitionType = this.myBusinessUniverse.GetScriptWordDefinitinonClassType(vDictionaryScriptWord.BusinessLibraryName);
			MethodInfo vMethodInfo = vDefinitionType == null ? null : vDefinitionType.GetMethod(vDictionaryScriptWord.MethodName);
			if (vMethodInfo == null)
			{
				aTaskLog.AddTaskError("[SCRIPT_WORD_METHODMISSING] Script word '" + aName + "' has no method.", TaskResult.TaskResultCriticality.High, "", "The script definition class of library '" + vDictionaryScriptWord.BusinessLibraryName + "' or its method '" + vDictionaryScriptWord.MethodName + "' was not found.");
				return null;
			}

			DynamicScriptWord vScriptWord = vDictionaryScriptWord.Clone();
			vScriptWord.DictionaryScriptWord = vDictionaryScriptWord;
			vScriptWord.ParentScriptWord = aParentScriptWord;

			// The method receives the data context, the interpretation variables, the run word and
			// then the interpreted parameters, one by one or as one array for repeated parameters.
			string[] vValues = new string[someParameters.Count];
			for (int vIndex = 0; vIndex < vValues.Length; vIndex++)
			{
				vValues[vIndex] = this.InterpretText(someParameters[vIndex], someInterpretationVariables, aTaskLog);
			}
			List<object> vArguments = new List<object> { this.myDataContext, someInterpretationVariables, vScriptWord };
			if (vScriptWord.IsRepeatedParameters)
			{
				vArguments.Add(vValues);
			}
			else
			{
				vArguments.AddRange(vValues);
			}
			try
			{
				vScriptWord.VariableValue = vMethodInfo.Invoke(null, vArguments.ToArray());
			}
			catch (Exception vException)
			{
				aTaskLog.AddTaskException((vException is TargetInvocationException && vException.InnerException != null) ? vException.InnerException : vException, TaskResult.TaskResultCriticality.High, "", "Script word '" + aName + "' (" + vScriptWord.MethodName + ") failed.");
				return null;
			}
			return vScriptWord;
		}

		/// <summary>
		/// Gives the index of the opening bracket when a word (# or % and a name) starts at aIndex,
		/// or -1.
		/// </summary>
		private static int GetWordBracketIndex(string aText, int aIndex)
		{
			if (aText[aIndex] != '#' && aText[aIndex] != '%')
			{
				return -1;
			}
			int vIndex = aIndex + 1;
			while (vIndex < aText.Length && (char.IsLetterOrDigit(aText[vIndex]) || aText[vIndex] == '_'))
			{
				vIndex++;
			}
			if (vIndex == aIndex + 1 || vIndex >= aText.Length || aText[vIndex] != '(')
			{
				return -1;
			}
			return vIndex;
		}

		private static List<string> GetParameters(string aText)
		{
			List<string> vParameters = new List<string>();
			if (aText.Trim() == "")
			{
				return vParameters;
			}
			int vStart = 0;
			while (true)
			{
				int vEnd = Math.Min(StringParser.GetIndexOfNextString(aText, ",", vStart), aText.Length);
				vParameters.Add(aText.Substring(vStart, vEnd - vStart).Trim());
				if (vEnd >= aText.Length)
				{
					break;
				}
				vStart = vEnd + 1;
			}
			return vParameters;
		}
	}
}
