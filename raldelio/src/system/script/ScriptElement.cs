/*
 * Describes one element of a script by its kind, name, index and the ScriptWord it refers to. The
 * only constructor sets all four, so the field defaults are always replaced on construction.
 */
using System;

namespace raldelio.system.script
{
	public class ScriptElement
	{
		public enum ScriptElementKind
		{
			None,
			Function,
			Variable,
			Text,
			Syntax,
			Literal
		}

		private ScriptElement.ScriptElementKind myKind;

		private string myName = "";

		private int myIndex = -1;

		private ScriptWord myScriptWord;

		public ScriptElement.ScriptElementKind Kind
		{
			get
			{
				return this.myKind;
			}
			set
			{
				this.myKind = value;
			}
		}

		public string Name
		{
			get
			{
				return this.myName;
			}
			set
			{
				this.myName = value;
			}
		}

		public int Index
		{
			get
			{
				return this.myIndex;
			}
			set
			{
				this.myIndex = value;
			}
		}

		public ScriptWord ScriptWord
		{
			get
			{
				return this.myScriptWord;
			}
			set
			{
				this.myScriptWord = value;
			}
		}

		/// <summary>
		/// Values are assigned through the properties, which store them unchanged without
		/// validation.
		/// </summary>
		public ScriptElement(ScriptElement.ScriptElementKind aKind, string aName, int aIndex, ScriptWord aScriptWord)
		{
			this.Kind = aKind;
			this.Name = aName;
			this.Index = aIndex;
			this.ScriptWord = aScriptWord;
		}
	}
}
