/*
 * Groups ConnectionKind items under a business library id and name, and can render itself as XML.
 * The library id and name become attributes and the kinds become an array element. ToXml
 * serializes the runtime type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using raldelio.data.connections;
using raldelio.data.objects;

namespace raldelio.business.dictionaries
{
	[Serializable()]
	[XmlType(TypeName="ConnectionKindDictionary", Namespace="http://www.w3.org/2001/dkm.xsd")]
	[XmlRoot(ElementName="connectionKindDictionary", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class ConnectionKindDictionary: BaseObject
	{
		private String myBusinessLibraryId = "";
		private String myBusinessLibraryName = "";
		
		// All the connection kinds
		protected List<ConnectionKind> myConnectionKinds = new List<ConnectionKind>();

		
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
		[XmlArray("connectionKinds")]
		[XmlArrayItem("connectionKind")]
		public List<ConnectionKind> ConnectionKinds
		{
			get
			{
				if(myConnectionKinds == null)
					myConnectionKinds = new List<ConnectionKind>();
				
				return myConnectionKinds;
			}
		}

		
		public ConnectionKindDictionary() 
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
