using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using raldelio.data.objects;

namespace raldelio.system.script
{
	/// <summary>
	/// A word of the script language as a library's script dictionary declares it: the name written
	/// in scripts (UniqueName), whether it is a function (#) or a variable (%), and the static
	/// method of the library's ScriptDefinition class that computes it.
	/// </summary>
	[Serializable]
	[XmlType("ScriptWord", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	[XmlRoot(ElementName = "scriptWord", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class ScriptWord
	{
		private string myBusinessLibraryName = "";

		private string myCreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

		private string myDescription = "";

		private string myName = "";

		private bool myIsDynamic;

		private string myLastUpdateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

		private int myMaxParameterNumber;

		private int myMinParameterNumber;

		private string myRepeatedParameterName = "";

		private bool myIsRepeatedParameters;

		private string myMethodName = "";

		private string myUniqueName = "";

		private ScriptElement.ScriptElementKind myKind;

		private ObjectAttributeValueType myRepeatedParameterValueType;

		private List<ObjectAttribute> myParameters = new List<ObjectAttribute>();

		private object myVariableValue;

		[XmlAttribute("businessLibraryName")]
		public string BusinessLibraryName
		{
			get
			{
				return this.myBusinessLibraryName;
			}
			set
			{
				this.myBusinessLibraryName = value;
			}
		}

		[XmlElement("creationDate")]
		public string CreationDate
		{
			get
			{
				return this.myCreationDate;
			}
			set
			{
				this.myCreationDate = value;
			}
		}

		[XmlElement("description")]
		public string Description
		{
			get
			{
				return this.myDescription;
			}
			set
			{
				this.myDescription = value;
			}
		}

		[XmlAttribute("name")]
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

		[XmlElement("isDynamic")]
		public bool IsDynamic
		{
			get
			{
				return this.myIsDynamic;
			}
			set
			{
				this.myIsDynamic = value;
			}
		}

		[XmlElement("lastUpdateDate")]
		public string LastUpdateDate
		{
			get
			{
				return this.myLastUpdateDate;
			}
			set
			{
				this.myLastUpdateDate = value;
			}
		}

		[XmlElement("maxParameterNumber")]
		public int MaxParameterNumber
		{
			get
			{
				return this.myMaxParameterNumber;
			}
			set
			{
				this.myMaxParameterNumber = value;
			}
		}

		[XmlElement("minParameterNumber")]
		public int MinParameterNumber
		{
			get
			{
				return this.myMinParameterNumber;
			}
			set
			{
				this.myMinParameterNumber = value;
			}
		}

		[XmlElement("repeatedParameterName")]
		public string RepeatedParameterName
		{
			get
			{
				return this.myRepeatedParameterName;
			}
			set
			{
				this.myRepeatedParameterName = value;
			}
		}

		/// <summary>
		/// When set, the method takes all the parameters as one string array and MaxParameterNumber
		/// is not checked.
		/// </summary>
		[XmlElement("isRepeatedParameters")]
		public bool IsRepeatedParameters
		{
			get
			{
				return this.myIsRepeatedParameters;
			}
			set
			{
				this.myIsRepeatedParameters = value;
			}
		}

		/// <summary>
		/// Name of the static method of the library's ScriptDefinition class, e.g.
		/// "Var_SqlDatabase_SqlTable".
		/// </summary>
		[XmlElement("methodName")]
		public string MethodName
		{
			get
			{
				return this.myMethodName;
			}
			set
			{
				this.myMethodName = value;
			}
		}

		/// <summary>
		/// The name written in scripts, e.g. "SqlTable" in %SqlTable("ORDERS"); compared without
		/// regard to case.
		/// </summary>
		[XmlAttribute("uniqueName")]
		public string UniqueName
		{
			get
			{
				return this.myUniqueName;
			}
			set
			{
				this.myUniqueName = value;
			}
		}

		/// <summary>
		/// Function or Variable.
		/// </summary>
		[XmlElement("kind")]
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

		[XmlElement("repeatedParameterValueType")]
		public ObjectAttributeValueType RepeatedParameterValueType
		{
			get
			{
				return this.myRepeatedParameterValueType;
			}
			set
			{
				this.myRepeatedParameterValueType = value;
			}
		}

		[XmlArray("parameters")]
		[XmlArrayItem("parameter")]
		public List<ObjectAttribute> Parameters
		{
			get
			{
				return this.myParameters;
			}
			set
			{
				this.myParameters = value;
			}
		}

		/// <summary>
		/// The value the word's method returned in the current interpretation; a word chained after
		/// it with "->" reads it through its ParentScriptWord.
		/// </summary>
		[XmlIgnore]
		public object VariableValue
		{
			get
			{
				return this.myVariableValue;
			}
			set
			{
				this.myVariableValue = value;
			}
		}

		public ScriptWord()
		{
		}

		public ScriptWord Clone()
		{
			// The parameter list is new, the parameter objects are shared. The variable value is
			// not copied.
			return new ScriptWord
			{
				BusinessLibraryName = this.BusinessLibraryName,
				CreationDate = this.CreationDate,
				Description = this.Description,
				Name = this.Name,
				IsDynamic = this.IsDynamic,
				LastUpdateDate = this.LastUpdateDate,
				MaxParameterNumber = this.MaxParameterNumber,
				MinParameterNumber = this.MinParameterNumber,
				RepeatedParameterName = this.RepeatedParameterName,
				IsRepeatedParameters = this.IsRepeatedParameters,
				MethodName = this.MethodName,
				UniqueName = this.UniqueName,
				Kind = this.Kind,
				RepeatedParameterValueType = this.RepeatedParameterValueType,
				Parameters = new List<ObjectAttribute>(this.Parameters)
			};
		}
	}
}
