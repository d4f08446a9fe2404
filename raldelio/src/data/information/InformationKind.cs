/*
 * Describes an information kind together with the formats that belong to it, in a form
 * XmlSerializer can write and read. Formats is a get-only list that is created on first access, so
 * the serializer fills it through its getter and callers never see null. Three lookup methods scan
 * that list in order and return the first format whose unique name, name or id matches the
 * argument without regard to case. They return null when the argument is null or nothing matches.
 */
using System;
using System.Collections.Generic;
using raldelio.data.objects;
using System.Xml.Serialization;
using raldelio.system.tracking;
using raldelio.data.connections;
using raldelio.data.schema;

namespace raldelio.data.information
{
  [Serializable]
  [XmlType("InformationKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "informationKind", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  public class InformationKind : BaseObject
  {
    /* Managed attributes */

    private string myBusinessLibraryName;
    private string mySchemaClassName;
    private string myViewerClassNames;
    private BaseDataSchema.BaseDataSchemaKind myDataSchemaKind;
    private List<InformationFormat> myInformationKindFormats;
    private string myUniqueName;
    private bool myIsEditable;

    [XmlIgnore]
    public string BusinessLibraryName { get { return myBusinessLibraryName; } set { myBusinessLibraryName = value; } }
    [XmlIgnore]
    public string UniqueName { get { return myUniqueName; } set { myUniqueName = value; } }
    [XmlElement("dataSchemaKind")]
    public BaseDataSchema.BaseDataSchemaKind DataSchemaKind { get { return myDataSchemaKind; } set { myDataSchemaKind = value; } }
    [XmlElement("schemaClassName")]
    public string SchemaClassName { get { return mySchemaClassName; } set { mySchemaClassName = value; } }
    [XmlElement("viewerClassNames")]
    public string ViewerClassNames { get { return myViewerClassNames; } set { myViewerClassNames = value; } }

    /// <summary>
    /// XmlSerializer can fill a get-only collection by adding to the list the getter returns, which
    /// is why no setter is needed here.
    /// </summary>
    [XmlArray("formats"), XmlArrayItem("format")]
    public List<InformationFormat> Formats
    {
      get
      {
        if (myInformationKindFormats == null)
        {
          myInformationKindFormats = new List<InformationFormat>();
        }
        return myInformationKindFormats;
      }
    }

    [XmlElement("isEditable")]
    public bool IsEditable { get { return myIsEditable; } set { myIsEditable = value; } }
    
    /* Cunstructors */

    /// <summary> Basic constructor </summary>
    public InformationKind() : base()
    {
      myInformationKindFormats = new List<InformationFormat>();
      myUniqueName = "";
      myIsEditable = true;
    }

    /// <summary>
    /// Unique names are XmlIgnore on InformationFormat, so formats restored from XML hold an empty
    /// unique name until code sets it, and this lookup finds them only after that.
    /// </summary>
    public InformationFormat GetFormatWithUniqueName(string aUniqueName)
    {
      if (aUniqueName == null){return null;}
      foreach (InformationFormat item in Formats){
        // Case is folded with ToUpper on both sides, so Csv and CSV match.
        if (item.UniqueName.ToUpper() == aUniqueName.ToUpper()){return item;}
      }
      return null;
    }

    public InformationFormat GetFormatWithName(string aName)
    {
      if (aName == null) { return null; }
      foreach (InformationFormat item in Formats)
      {
        if (item.Name.ToUpper() == aName.ToUpper()) { return item; }
      }
      return null;
    }

    public InformationFormat GetFormatWithId(string aId)
    {
      if (aId == null) { return null; }
      foreach (InformationFormat item in Formats)
      {
        if (item.Id.ToUpper() == aId.ToUpper()) { return item; }
      }
      return null;
    }
  }
}
