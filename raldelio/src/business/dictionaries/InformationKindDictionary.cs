/*
 * Groups InformationKind items under a business library id and name, and can render itself as XML.
 * The library id and name become attributes and the kinds become an array element. ToXml
 * serializes the runtime type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using raldelio.data.information;
using raldelio.data.objects;

namespace raldelio.business.dictionaries
{
	[Serializable()]
	[XmlRoot(ElementName="informationKindDictionary", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType(TypeName="InformationKindDictionary", Namespace="http://www.w3.org/2001/dkm.xsd")]
	public class InformationKindDictionary: BaseObject
	{
		private String myBusinessLibraryId = "";
		private String myBusinessLibraryName = "";
		
		// All the information kinds
		protected List<InformationKind> myInformationKinds = new List<InformationKind>();

		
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
		/// Has no setter. On deserialization XmlSerializer adds items to the list returned here,
		/// and the getter replaces a null field with an empty list before returning it.
		/// </summary>
		[XmlArray("informationKinds")]
		[XmlArrayItem("informationKind")]
		public List<InformationKind> InformationKinds
		{
			get
			{
				if(myInformationKinds == null)
					myInformationKinds = new List<InformationKind>();
				
				return myInformationKinds;
			}
		}

		
		public InformationKindDictionary() 
			: base()
		{
		}
		
		/// <summary>
		/// Any exception from building the serializer or serializing leaves the result as "". The
		/// finally block closes the writer whether or not serialization succeeded.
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
			} catch {
			}
			finally
			{
				if(lWriter != null)
					lWriter.Close();
			}
			
			return lXml;
		}
	}
}
