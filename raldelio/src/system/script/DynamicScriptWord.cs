/*
 * Wraps a ScriptWord as a node in a tree of words. Each node may link to a parent, to a dictionary
 * word, and to child words keyed by DynamicScriptWordKey. The copy constructor lifts a plain
 * ScriptWord into this type. The root of any node is found by following parent links upward.
 */
using System;
using System.Collections.Generic;
using raldelio.data.objects;

namespace raldelio.system.script
{
	[Serializable]
	public class DynamicScriptWord : ScriptWord
	{
		private ScriptWord myDictionaryScriptWord;

		private DynamicScriptWord myParentScriptWord;

		private Dictionary<DynamicScriptWordKey, DynamicScriptWord> mySubScriptWords = new Dictionary<DynamicScriptWordKey, DynamicScriptWord>();

		public DynamicScriptWord ParentScriptWord
		{
			get
			{
				return this.myParentScriptWord;
			}
			set
			{
				this.myParentScriptWord = value;
			}
		}

		public ScriptWord DictionaryScriptWord
		{
			get
			{
				return this.myDictionaryScriptWord;
			}
			set
			{
				this.myDictionaryScriptWord = value;
			}
		}

		public Dictionary<DynamicScriptWordKey, DynamicScriptWord> SubScriptWords
		{
			get
			{
				return this.mySubScriptWords;
			}
			set
			{
				this.mySubScriptWords = value;
			}
		}

		public DynamicScriptWord()
		{
		}

		public DynamicScriptWord(ScriptWord aScriptWord)
		{
			this.BusinessLibraryName = aScriptWord.BusinessLibraryName;
			this.CreationDate = aScriptWord.CreationDate;
			this.Description = aScriptWord.Description;
			this.Name = aScriptWord.Name;
			this.IsDynamic = aScriptWord.IsDynamic;
			this.LastUpdateDate = aScriptWord.LastUpdateDate;
			this.MaxParameterNumber = aScriptWord.MaxParameterNumber;
			this.MinParameterNumber = aScriptWord.MinParameterNumber;
			this.RepeatedParameterName = aScriptWord.RepeatedParameterName;
			this.IsRepeatedParameters = aScriptWord.IsRepeatedParameters;
			this.MethodName = aScriptWord.MethodName;
			this.UniqueName = aScriptWord.UniqueName;
			this.Kind = aScriptWord.Kind;
			this.RepeatedParameterValueType = aScriptWord.RepeatedParameterValueType;
			// The parameter list is a new list, but it holds the same ObjectAttribute instances as
			// the source word.
			this.Parameters = new List<ObjectAttribute>(aScriptWord.Parameters);
		}

		public DynamicScriptWord GetRootScriptWord()
		{
			DynamicScriptWord rootScriptWord = this;
			// Walks parent links until one is null, so a node with no parent is its own root.
			while (rootScriptWord.ParentScriptWord != null)
			{
				rootScriptWord = rootScriptWord.ParentScriptWord;
			}
			return rootScriptWord;
		}

		public new DynamicScriptWord Clone()
		{
			// The copy starts with no parent. Its child dictionary is new but holds the same child
			// nodes, whose parents still point at the original.
			return new DynamicScriptWord(base.Clone())
			{
				DictionaryScriptWord = this.DictionaryScriptWord,
				SubScriptWords = new Dictionary<DynamicScriptWordKey, DynamicScriptWord>(this.mySubScriptWords)
			};
		}
	}
}
