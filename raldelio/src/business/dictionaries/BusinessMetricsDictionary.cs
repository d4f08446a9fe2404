/*
 * Groups BusinessMetrics under a business library id and name, and can render itself as XML. ToXml
 * serializes the runtime type, so a subclass is written together with its own members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.business.metrics;

namespace raldelio.business.dictionaries
{
	[Serializable()]
	[XmlRoot(ElementName="businessMetricsDictionary", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType(TypeName="BusinessMetricsDictionary", Namespace="http://www.w3.org/2001/dkm.xsd")]
	public class BusinessMetricsDictionary: BaseObject
	{
		private string myBusinessLibraryId = "";
		private string myBusinessLibraryName = "";
		protected List<BusinessMetrics> myBusinessMetrics = new List<BusinessMetrics>();
		
		public BusinessMetricsDictionary()
		{
		}
		
		[XmlAttribute("businessLibraryId")]
		public string BusinessLibraryId
		{
			get
			{
				return myBusinessLibraryId;
			}
			set
			{
				myBusinessLibraryId = value;
			}
		}
		
		[XmlAttribute("businessLibraryName")]
		public string BusinessLibraryName
		{
			get
			{
				return myBusinessLibraryName;
			}
			set
			{
				myBusinessLibraryName = value;
			}
		}
		
		/// <summary>
		/// Has a getter only. XmlSerializer fills this kind of list on deserialization by adding
		/// items to the list the getter returns. The getter recreates the list if a subclass has
		/// set the protected field to null.
		/// </summary>
		[XmlArray("businessMetrics")]
		[XmlArrayItem("metrics")]
		public List<BusinessMetrics> BusinessMetrics
		{
			get
			{
				if (myBusinessMetrics == null)
				{
					myBusinessMetrics = new List<BusinessMetrics>();
				}
				
				return myBusinessMetrics;
			}
		}

		/// <summary>
		/// Returns "" if building the serializer or serializing fails. The writer is closed in
		/// every case.
		/// </summary>
		public String ToXml()
		{
			String lXml = "";
			StringWriter lWriter = null;
			
			try
			{
				XmlSerializer inXs = new XmlSerializer(this.GetType());
				lWriter = new StringWriter();
				inXs.Serialize(lWriter, this);
				lXml = lWriter.ToString();
			}
			catch
			{
			}
			finally
			{
				if (lWriter != null)
					lWriter.Close();
			}

			return lXml;
		}
	}
}
