/*
 * Holds a business library's id and name together with its tasks and task groups, and turns the
 * whole object into an XML string in one fixed namespace. The XmlSerializer attributes map the id
 * and name to XML attributes and the two lists to wrapped arrays of task and taskGroup elements.
 * ToXml reads everything through serialization, so the lists must be filled before it is called.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using raldelio.business.tasks;
using raldelio.data.objects;

namespace raldelio.business.dictionaries
{
	/// <summary>
	/// Represents the business task dictionary.
	/// </summary>
	[Serializable]
	[XmlTypeAttribute("BusinessTaskDictionary", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	[XmlRootAttribute(ElementName = "businessTaskDictionary", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class BusinessTaskDictionary : BaseObject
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

		[XmlArray("tasks")]
		[XmlArrayItemAttribute("task")]
		public List<BusinessTask> Tasks {
			// There is no setter, so callers fill the list in place. The null check puts back an
			// empty list if a subclass set the protected field to null.
			get {
				if (myBusinessTasks == null) {
					myBusinessTasks = new List<BusinessTask>();
				}

				return myBusinessTasks;
			}
		}

		[XmlArray("taskGroups")]
		[XmlArrayItemAttribute("taskGroup")]
		public List<BusinessTaskGroup> TaskGroups {
			get {
				if (myBusinessTaskGroups == null) {
					myBusinessTaskGroups = new List<BusinessTaskGroup>();
				}

				return myBusinessTaskGroups;
			}
		}
		#endregion Properties

		#region Member Variables
		private string myBusinessLibraryId = "";
		private string myBusinessLibraryName = "";
		protected List<BusinessTask> myBusinessTasks = new List<BusinessTask>();
		private List<BusinessTaskGroup> myBusinessTaskGroups = new List<BusinessTaskGroup>();
		#endregion Member Variables

		#region Methods

		public string ToXml()
		{
			// Stays empty when serialization throws, because the catch swallows the exception, so
			// callers get "" instead of an error.
			string lMessage = "";

			StringWriter lStringWriter = null;

			try
			{
				// Uses the runtime type, so a derived dictionary serializes with its own extra
				// members.
				XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());

				lStringWriter = new StringWriter();

				xmlSerializer.Serialize(lStringWriter, this);

				lMessage = lStringWriter.ToString();
			}
			catch
			{
			}
			finally
			{
				// Runs in finally, so the writer is closed whether serialization succeeded or
				// threw.
				if (lStringWriter != null)
				{
					lStringWriter.Close();
				}
			}

			return lMessage;
		}
		#endregion Methods
	}
}
