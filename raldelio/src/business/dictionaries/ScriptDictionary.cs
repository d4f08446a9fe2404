/*
 * Holds a business library's id and name with a list of script words, and renders itself as XML in
 * the same namespace as the task dictionary. The id and name become XML attributes, and the words
 * become a scriptWords array of scriptWord elements. ToXml serializes with the runtime type and
 * returns an empty string if serialization fails.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using raldelio.data.objects;
using raldelio.system.script;

namespace raldelio.business.dictionaries
{
    /// <summary>
    /// Represents the script dictionary.
    /// </summary>
    [Serializable]
	[XmlRootAttribute(ElementName = "scriptDictionary", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlTypeAttribute("ScriptDictionary", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	public class ScriptDictionary : BaseObject
	{
		#region Properties
		[XmlAttribute("businessLibraryId")]
		public string BusinessLibraryId {
			get {
				return myBusinessLibraryId;
			}

			set {
				myBusinessLibraryId = value;
			}
		}

		[XmlAttribute("businessLibraryName")]
		public string BusinessLibraryName {
			get {
				return myBusinessLibraryName;
			}

			set {
				myBusinessLibraryName = value;
			}
		}

		[XmlArray("scriptWords")]
		[XmlArrayItem("scriptWord")]
		public List<ScriptWord> ScriptWords {
			// This property is read-only, so the list is filled in place. A null field, which is
			// possible because it is protected, is replaced by an empty list.
			get {
				if (myScriptWords == null) {
					myScriptWords = new List<ScriptWord>();
				}

				return myScriptWords;
			}
		}
		#endregion Properties

		#region Member Variables
		private string myBusinessLibraryId = "";
		private string myBusinessLibraryName = "";
		protected List<ScriptWord> myScriptWords = new List<ScriptWord>();
		#endregion Member Variables

		#region Methods
		public string ToXml()
		{
			// Returned unchanged as "" when serialization throws, since the catch only captures
			// the exception text locally.
			string lMessage = "";

			StringWriter lStringWriter = null;

			try
			{ 
				XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
				
				lStringWriter = new StringWriter();

				xmlSerializer.Serialize(lStringWriter, this);

				lMessage = lStringWriter.ToString();
			}
			catch(System.Exception exc)
			{
				string lExceptionMessage = exc.ToString();
			}
			finally
            {
				// Closed in finally, so the writer is released on both the success and the failure
				// path.
				if(lStringWriter != null)
				{
					lStringWriter.Close();
				}
			}

			return lMessage;
		}
		
		#endregion Methods
	}
}
