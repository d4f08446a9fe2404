/*
 * Maps raw command-line tokens to named arguments through a registered dictionary of names and
 * aliases. Callers first register entries with AddDictionaryEntry, then call BuildValueEntries
 * with the token array, and only then query with HasArgument and GetValue. Queries only see the
 * results of the most recent build. Aliases and names are compared case-insensitively by lowering
 * both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace raldelio.application.arguments
{
	public class ApplicationArgumentHandler
	{
		/// <summary>
		/// One registered argument: its name, the tokens that select it, and whether the following
		/// token is taken as its value.
		/// </summary>
		public class ArgumentDictionaryEntry
		{
			string myName;
			string[] myAliases;
			bool myIsValueExpected;
			
			public string Name
			{
				get
				{
					return myName;
				}
				set
				{
					myName = value;
				}
			}
			
			public string[] Aliases
			{
				get
				{
					return myAliases;
				}
				set
				{
					myAliases = value;
				}
			}
			
			public bool IsValueExpected
			{
				get
				{
					return myIsValueExpected;
				}
				set
				{
					myIsValueExpected = value;
				}
			}
		}
		
		/// <summary>
		/// One argument recognized during a build; Value stays null when no value is expected or
		/// when the value-expecting token was the last one.
		/// </summary>
		public class ArgumentValuedEntry
		{
			string myName;
			string myValue;
			
			public string Name
			{
				get
				{
					return myName;
				}
				set
				{
					myName = value;
				}
			}
			public string Value
			{
				get
				{
					return myValue;
				}
				set
				{
					myValue = value;
				}
			}

			public ArgumentValuedEntry()
			{
			}

			public ArgumentValuedEntry(string aName, string aValue)
			{
				Name = aName;
				Value = aValue;
			}
		}
		
		List<ArgumentDictionaryEntry> myArgumentDictionary = new List<ArgumentDictionaryEntry>();
		List<ArgumentValuedEntry> myArgumentValueEntries = new List<ArgumentValuedEntry>();
				
		public ApplicationArgumentHandler()
		{
		}

		public void ClearDictionary()
		{
			myArgumentDictionary.Clear();
		}

		public void AddDictionaryEntry(string aName, bool aIsValueExpected, params string[] someAliases)
		{
			// No duplicate check is made, so when two entries share an alias, the one added first
			// wins in BuildValueEntries.
			this.myArgumentDictionary.Add(new ArgumentDictionaryEntry()
				{ 
					Name = aName,
					IsValueExpected = aIsValueExpected,
					Aliases = someAliases
			});
		}
		
		public void RemoveDictionaryEntry(string aName)
		{
			if(aName == null)
				return;
			
			// Removes every entry whose name matches, ignoring case.
			this.myArgumentDictionary.RemoveAll(x => x.Name != null && x.Name.ToLower() == aName.ToLower());
		}
		
		public void BuildValueEntries(string[] someArguments)
		{
			// Earlier results are discarded, so each build reflects only the given tokens.
			myArgumentValueEntries = new List<ArgumentValuedEntry>();
				
			for(int i=0; someArguments != null && i < someArguments.Length; i++)
			{
				var lArgument = someArguments[i];
   				
   				string lArgValue = null;
   				string lArgName = null;
   				
   				if(lArgument == null)
   					continue;
				   				
   				// Tokens that match no alias are skipped silently.
   				var lArgumentDictEntry = myArgumentDictionary.Where(x =>x.Aliases.Any(y=>y != null && y.ToLower() == lArgument.ToLower())).FirstOrDefault();
   				
   				if(lArgumentDictEntry != null)
   				{
   					lArgName = lArgumentDictEntry.Name;
				
	   				if(lArgumentDictEntry.IsValueExpected)
					{
						// Consumes the next token as the value. For example, with {"-o", "a.txt",
						// "-v"} and -o expecting a value, "o" gets "a.txt" and the loop resumes at
						// "-v"; "a.txt" is never tested as an alias.
						i++;
						if(i < someArguments.Length)
						{
							lArgValue = someArguments[i] != null ? someArguments[i] : "";
						}					
					}					
   				
   					myArgumentValueEntries.Add(new ArgumentValuedEntry(lArgName, lArgValue));
				}
  			}
		}
		
		public bool HasArgument(string aName)
		{
			if(aName == null)
				return false;
			
			return myArgumentValueEntries.Exists(x => x.Name != null && x.Name.ToLower() == aName.ToLower());
		}
		
		public string GetValue(string aName)
		{
			if(aName == null)
				return null;

			// A repeated argument produces several entries, but only the first one's value is
			// returned.
			var lValueEntry = myArgumentValueEntries.Where(x => x.Name != null && x.Name.ToLower() == aName.ToLower()).FirstOrDefault();
			
			if(lValueEntry != null)
				return lValueEntry.Value;
			
			// An absent argument yields "", while a present argument without a value yields null.
			return "";
		}
	}
}
