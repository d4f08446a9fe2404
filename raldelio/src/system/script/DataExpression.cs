/*
 * Holds a value that can be literal text, a script, or both, and resolves it to a string or an
 * object on request. The single-string constructor sorts its input by a leading "=" into script or
 * literal. GetValue prefers the field named by the requested kind and falls back to the other.
 * When a ScriptInterpreter is given, GetValue runs the script through it and merges that run's
 * task log into the caller's. Evaluate returns the interpreter's raw object instead of a string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using raldelio.system.tracking;

namespace raldelio.system.script
{
	[Serializable]
	[XmlType("DataExpression", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	[XmlRoot(ElementName = "dataExpression", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class DataExpression : MarshalByRefObject
	{
		private string myLiteral;

		private string myScript;

		private DataExpressionLiteralMode myLiteralMode = DataExpressionLiteralMode.PossiblyAsScript;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[XmlElement("literal")]
		public virtual string Literal
		{
			get
			{
				return this.myLiteral;
			}
			set
			{
				this.myLiteral = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[XmlElement("script")]
		public virtual string Script
		{
			get
			{
				return this.myScript;
			}
			set
			{
				this.myScript = value;
			}
		}

		[XmlElement("literalMode")]
		public DataExpressionLiteralMode LiteralMode
		{
			get
			{
				return this.myLiteralMode;
			}
			set
			{
				this.myLiteralMode = value;
			}
		}

		public DataExpression()
		{
		}

		public DataExpression(string aValue)
		{
			// LiteralMode still holds its default PossiblyAsScript here, so only a null value or
			// one without a leading "=" becomes a literal; "=a+b" gives Script "a+b" and Literal
			// null.
			if (aValue == null || !aValue.StartsWith("=") || this.LiteralMode != DataExpressionLiteralMode.PossiblyAsScript)
			{
				this.myLiteral = aValue;
				this.myScript = null;
				return;
			}
			this.myLiteral = null;
			this.myScript = aValue.Substring(1);
		}

		public DataExpression(string aLiteral, string aScript)
		{
			this.myLiteral = aLiteral;
			this.myScript = aScript;
		}

		public DataExpressionType GetExpressionType()
		{
			// When both fields are null this falls through to Literal, so an empty expression
			// reports Literal.
			if (this.myLiteral != null & this.myScript != null)
			{
				return DataExpressionType.Both;
			}
			if (this.myScript != null)
			{
				return DataExpressionType.Script;
			}
			return DataExpressionType.Literal;
		}

		public string GetValue(DataExpressionKind aDefaultMode, Hashtable someInterpretationVariables = null)
		{
			string text;
			if (aDefaultMode == DataExpressionKind.Script)
			{
				if (this.myScript != null)
				{
					text = this.myScript;
				}
				else
				{
					text = this.myLiteral;
				}
			}
			else
			{
				if (this.myLiteral != null)
				{
					text = this.myLiteral;
				}
				else
				{
					text = this.myScript;
				}
			}
			// If the chosen field and its fallback are both null, an empty string is returned,
			// never null.
			if (text == null)
			{
				text = "";
			}
			return text;
		}

		public string GetValue(DataExpressionKind aDataExpressionKind, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
		{
			// The caller gets no log back, so a throwaway manual log stands in for the ref
			// argument.
			TaskLog taskLog = new TaskLog(TaskLog.LogMode.Manual);
			return this.GetValue(aDataExpressionKind, aScriptInterpreter, ref taskLog, someInterpretationVariables);
		}

		public string GetValue(DataExpressionKind aDataExpressionKind, ScriptInterpreter aScriptInterpreter, ref TaskLog aTaskLog, Hashtable someInterpretationVariables)
		{
			// Interpreter results collect in this local log and are copied into aTaskLog at the
			// end, only when the caller passed a non-null one.
			TaskLog taskLog = new TaskLog(TaskLog.LogMode.Manual);
			string text;
			if (aDataExpressionKind == DataExpressionKind.Script)
			{
				if (this.myScript != null)
				{
					if (aScriptInterpreter == null)
					{
						text = this.myScript;
					}
					else
					{
						taskLog.AddTaskResults(aScriptInterpreter.Interpret(this.myScript, out text, someInterpretationVariables));
					}
				}
				else
				{
					text = this.myLiteral;
				}
			}
			else
			{
				// With a literal preferred, the script is interpreted only when no literal exists
				// and an interpreter is given; otherwise the literal, possibly null, is used.
				if (this.myLiteral == null & aScriptInterpreter != null)
				{
					taskLog = aScriptInterpreter.Interpret(this.myScript, out text, someInterpretationVariables);
				}
				else
				{
					text = this.myLiteral;
				}
			}
			if (text == null)
			{
				text = "";
			}
			if (aTaskLog != null)
			{
				aTaskLog.AddTaskResults(taskLog);
			}
			return text;
		}

		public object Evaluate(ScriptInterpreter aScriptInterpreter, ref TaskLog aTaskLog, Hashtable someInterpretationVariables)
		{
			if (this.myScript != null && aScriptInterpreter != null)
			{
				return aScriptInterpreter.Evaluate(this.myScript, aTaskLog, someInterpretationVariables);
			}
			return null;
		}

		public override object InitializeLifetimeService()
		{
			// Returning null gives this remoting object an infinite lease, so it is not
			// disconnected while its application domain lives.
			return null;
		}

		public DataExpression Clone()
		{
			DataExpression result = new DataExpression
			{
				Literal = this.Literal,
				LiteralMode = this.LiteralMode,
				Script = this.Script
			};
			return result;
		}
	}
}
