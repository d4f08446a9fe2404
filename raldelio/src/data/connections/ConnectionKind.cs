/*
 * Describes one kind of connection as an object that XmlSerializer can write and read: the data
 * source kind it serves, the name of its settings class and whether it may be edited. Library name
 * and unique name carry XmlIgnore, so they are neither written to nor restored from XML and must
 * be set in code after loading.
 */
using System;
using raldelio.data.objects;
using System.Xml.Serialization;

namespace raldelio.data.connections
{
  /// <summary> Information connection with information carrier </summary>
  [Serializable]
  [XmlType("ConnectionKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "connectionKind", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  public class ConnectionKind : BaseObject
  {
    /* Managed attributes */

    private string myBusinessLibraryName;
    private string myConnectionSettingsClassName;
    private DataSourceKind myDataSourceKind;
    private string myUniqueName;
    private bool myIsEditable;

    [XmlIgnore]
    public string BusinessLibraryName { get { return myBusinessLibraryName; } set { myBusinessLibraryName = value; } }
    [XmlIgnore]
    public string UniqueName { get { return myUniqueName; } set { myUniqueName = value; } }
    [XmlElement("dataSourceKind")]
    public DataSourceKind DataSourceKind { get { return myDataSourceKind; } set { myDataSourceKind = value; } }
    [XmlElement("connectionSettingsClassName")]
    public string ConnectionSettingsClassName { get { return myConnectionSettingsClassName; } set { myConnectionSettingsClassName = value; } }
    [XmlElement("isEditable")]
    public bool IsEditable { get { return myIsEditable; } set { myIsEditable = value; } }

    /// <summary> Basic constructor </summary>
    public ConnectionKind() : base()
    {
      // Empty string rather than null until set, and it stays that way after deserialization
      // because the XML never holds it.
      myUniqueName = "";
      myIsEditable = true;
    }
  }
}
