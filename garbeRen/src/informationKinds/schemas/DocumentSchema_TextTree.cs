/*
 * Declares the XML-serializable text-tree document schema. Its parameterless constructor passes a
 * fixed identifier to DocumentSchema, and a loader parses an XML string into this type through the
 * BaseDataSchema helper.
 */
using raldelio.business.entities;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using System.Xml.Serialization;

namespace garbeRen.informationKinds.schemas {
  [XmlType("DocumentSchema_TextTree", Namespace=("http://www.w3.org/2001/dkm.xsd"))]
  [XmlRoot(ElementName="documentSchema_TextTree", Namespace=("http://www.w3.org/2001/dkm.xsd"), IsNullable=(false))]
  [System.Serializable()]
  public class DocumentSchema_TextTree : DocumentSchema {
    
    #region Constructors
    public DocumentSchema_TextTree()
      : base("ecm_generic" + "$" + "TextTree") {

    }
    #endregion
    
    public static BaseDataSchema LoadFromXmlString(string aXmlString)
    {
      // The result is typed as BaseDataSchema, so callers cast it to DocumentSchema_TextTree.
      return BaseDataSchema.LoadFromXmlString(aXmlString, typeof(DocumentSchema_TextTree));
    }
  }
}
