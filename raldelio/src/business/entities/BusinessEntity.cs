using System;
using raldelio.data.objects;
using System.Xml.Serialization;

namespace raldelio.business.entities
{
  [Serializable]
  [XmlType("BusinessEntity", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "businessEntity", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  /// <summary> Business entitity </summary>
  public class BusinessEntity : BaseObject
  {
    /* Managed attributes */

    private ObjectDetail myDetail = new ObjectDetail();
    /// <summary>
    /// No image is set until ImageFileName is assigned, so it stays null by default.
    /// </summary>
    private string myImageFileName = null;

    /// <summary> Attributes of information </summary>
    [XmlElement("detail")]
    public ObjectDetail Detail { get{ return myDetail; } set{ myDetail = value; } }

    /// <summary> Reference to image </summary>
    [XmlElement("imageFileName")]
    public string ImageFileName { get { return myImageFileName; } set { myImageFileName = value; } }

    /* Cunstructors */

    /// <summary> Basic constructor </summary>
    public BusinessEntity() : base("BusinessEntity_", BasicBusinessEntity.BusinessEntity) {}
  }
}
