/*
 * Describes one information format as an XML-serializable object: the settings class that
 * configures it, its viewer class names, the carrier kind it applies to and whether it may be
 * edited. Library name and unique name carry XmlIgnore, so they must be set in code after loading.
 * The constructor defaults the carrier kind to Data, the unique name to empty and editing to
 * allowed.
 */
using System;
using raldelio.data.settings;
using raldelio.data.objects;
using System.Xml.Serialization;

namespace raldelio.data.information
{
  [Serializable]
  [XmlType("InformationFormat", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "informationFormat", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  public class InformationFormat : BaseObject
  {
    /* Managed attributes */

    private string myBusinessLibraryName;
    private string mySettingsClassName;
    /// <summary>
    /// Stored and serialized as one string; nothing here splits or checks it.
    /// </summary>
    private string myViewerClassNames;
    private InformationCarrier.InformationCarrierKind myInformationCarrierKind;
    private string myUniqueName;

    private bool myIsEditable;

    [XmlIgnore]
    public string BusinessLibraryName { get { return myBusinessLibraryName; } set { myBusinessLibraryName = value; } }
    [XmlIgnore]
    public string UniqueName { get { return myUniqueName; } set { myUniqueName = value; } }
    [XmlElement("settingsClassName")]
    public string SettingsClassName { get { return mySettingsClassName; } set { mySettingsClassName = value; } }
    [XmlElement("viewerClassNames")]
    public string ViewerClassNames { get { return myViewerClassNames; } set { myViewerClassNames = value; } }
    [XmlElement("informationCarrierKind")]
    public InformationCarrier.InformationCarrierKind InformationCarrierKind { get { return myInformationCarrierKind; } set{ myInformationCarrierKind = value;} }

    [XmlElement("isEditable")]
    public bool IsEditable { get { return myIsEditable; } set { myIsEditable = value; } }
    
    /* Cunstructors */

    public InformationFormat() : base()
    {
      myInformationCarrierKind = InformationCarrier.InformationCarrierKind.Data;
      myUniqueName = "";
      myIsEditable = true;
    }
  }
}
