/*
 * Serves as the common base for carriers of information such as files, database tables and emails.
 * It holds what they share: the carrier kind, the object kind, the configuration, the connection
 * settings, and the lists of allowed object kinds and connection kinds. XmlInclude lets one
 * serializer read and write the derived types. ToXml serializes with the runtime type. Repair
 * pulls the object kind and connection kind back into their allowed lists, calling the virtual
 * InitializePath so a derived type can reset its own path data when the object kind changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using raldelio.data.configuration;
using raldelio.data.objects;
using raldelio.data.information;
using raldelio.data.settings;
using raldelio.system.tracking;
using raldelio.data.connections;

namespace raldelio.data.information
{
  [Serializable]
  [XmlType("InformationCarrier", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [
    XmlInclude(typeof(raldelio.data.emails.Email)),
    XmlInclude(typeof(raldelio.data.repository.RepositoryFile)),
    XmlInclude(typeof(raldelio.data.database.DatabaseTable))
  ]
  [XmlRoot(ElementName = "informationCarrier", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  public class InformationCarrier
  {
    [Serializable()]
    [XmlType("InformationCarrierKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum InformationCarrierKind
    {
      Any,
      Data,
      RepositoryFile,
      DatabaseTable,
      Email
    }

    /// <summary>
    /// A new carrier's object kind is Single, the first member, since the field starts at its zero
    /// value.
    /// </summary>
    public enum InformationCarrierObjectKind {
      Single,
      MultipleInContainer,
      Multiple,
      Referenced,
      NextItem
    }

    private InformationCarrierObjectKind myObjectKind;
    private InformationConfigurationStatement myConfiguration;
    private ObjectDetail myPropertyStatement;
    private ConnectionConfiguration myConnectionConfiguration;

    /// <summary> Information carrier kind</summary>
    protected InformationCarrierKind myKind = InformationCarrierKind.Data;
    /// <summary> unique name of connection kind</summary>
    private string myConnectionKindUniqueName = "FileLocal";
    private List<InformationSpecificationLevel> myObjectSpecificationLevels = new List<InformationSpecificationLevel>();
    /// <summary>
    /// When non-empty, Repair forces ConnectionKindUniqueName to match one of these names, compared
    /// without regard to case.
    /// </summary>
    private List<string> myAvailableConnectionKindUniqueNames = new List<string>();
    private List<InformationSpecificationLevel> myConnectionKindSpecificationLevels = new List<InformationSpecificationLevel>();
    /// <summary>
    /// When non-empty, Repair forces ObjectKind into this list; when empty, Repair resets
    /// ObjectKind to Single.
    /// </summary>
    private List<InformationCarrierObjectKind> myAvailableObjectKinds = new List<InformationCarrierObjectKind>();

    /// <summary> Information carrier object kind</summary>
    [XmlElement("objectKind")]
    public InformationCarrierObjectKind ObjectKind
    {
      get { return myObjectKind; }
      set { myObjectKind = value; }
    }

    [XmlArray("availableObjectKinds"), XmlArrayItem("add.kind")]
    public List<InformationCarrierObjectKind> AvailableObjectKinds
    {
      get
      {
        return myAvailableObjectKinds;
      }
      set
      {
        myAvailableObjectKinds = value;
      }
    }

    /// <summary> Information carrier object type</summary>
    [XmlElement("propertyStatement")]
    public ObjectDetail PropertyStatement
    {
      get { return myPropertyStatement; }
      set { myPropertyStatement = value; }
    }

    /// <summary> Information carrier kind</summary>
    [XmlElement("kind")]
    public InformationCarrierKind Kind
    {
      // Having only a getter, this property is skipped by XmlSerializer, so the kind element is
      // neither written nor read; the value comes from the constructor a derived type calls.
      get { return myKind; }
    }

    /// <summary> Configuration of information carrier </summary>
    [XmlElement("configuration")]
    public InformationConfigurationStatement Configuration
    {
      get { return myConfiguration; }
      set { myConfiguration = value; }
    }

    /// <summary> Specification levels of object kinds</summary>
    [XmlArray("objectKindSpecificationLevels"), XmlArrayItem("add.level")]
    public List<InformationSpecificationLevel> ObjectKindSpecificationLevels
    {
      get
      {
        return myObjectSpecificationLevels;
      }
      set
      {
        myObjectSpecificationLevels = value;
      }
    }

    /// <summary> unique name of connection kind</summary>
    [XmlArray("availableConnectionKindUniqueNames"), XmlArrayItem("add.kind")]
    public List<string> AvailableConnectionKindUniqueNames
    {
      get
      {
        return myAvailableConnectionKindUniqueNames;
      }
      set
      {
        myAvailableConnectionKindUniqueNames = value;
      }
    }

    /// <summary> Available specification levels</summary>
    [XmlArray("connectionKindSpecificationLevels"), XmlArrayItem("add.level")]
    public List<InformationSpecificationLevel> ConnectionKindSpecificationLevels
    {
      get
      {
        return myConnectionKindSpecificationLevels;
      }
      set
      {
        myConnectionKindSpecificationLevels = value;
      }
    }

    /// <summary> unique name of connection kind</summary>
    [XmlElement("connectionKindUniqueName")]
    public string ConnectionKindUniqueName
    {
      get { return myConnectionKindUniqueName; }
      set { myConnectionKindUniqueName = value; }
    }

    /// <summary> Configuration of information carrier </summary>
    [XmlElement("connectionConfiguration")]
    public ConnectionConfiguration ConnectionConfiguration
    {
      get { return myConnectionConfiguration; }
      set { myConnectionConfiguration = value; }
    }

    /* Cunstructors */

    public InformationCarrier() : base() {}

    public InformationCarrier(InformationCarrierKind aKind)
    {
      // Derived types pass their own kind here; the parameterless constructor keeps the Data
      // default.
      myKind = aKind;
    }

    public virtual ObjectAttribute GetObjectAttribute() => new ObjectAttribute();

    /// <summary>Cloning of object</summary>
    /// <returns>cloned information carrier</returns>
    public virtual InformationCarrier Clone() { InformationCarrier aClone = new InformationCarrier() { myKind = Kind, Configuration = Configuration != null ? Configuration.Clone() : null }; return aClone; }
    public virtual string GetDefaultTitle() { return ""; }
    /// <summary>
    /// Called by Repair after it changes the object kind; the base version does nothing.
    /// </summary>
    public virtual void InitializePath() { }

    /// <summary>Loads information carriers from xml string.</summary>
    /// <param name="aXmlString">xml string</param>
    /// <returns>information carrier</returns>
    public static InformationCarrier LoadFromXmlString(string aXmlString)
    {
      // Hands back a new carrier with default values and does not read the argument; the derived
      // types declare their own static method of this name for loading.
      InformationCarrier aInformationCarrier = new InformationCarrier();
      return aInformationCarrier;
    }

    /// <summary>Converts information carrier to xml string.</summary>
    /// <returns>xml string</returns>
    public string ToXml()
    {
      string aXmlString = "";
      StringWriter myWriter = null;
      try
      {
        // GetType gives the runtime type, so a derived carrier is written with its own root
        // element and properties, not as the base type.
        XmlSerializer aSerializer = new XmlSerializer(GetType());
        myWriter = new StringWriter();
        aSerializer.Serialize(myWriter, this);
        aXmlString = myWriter.ToString();
      }
      catch (Exception e)
      {
        // Any serialization error leaves the result as an empty string.
        e.ToString();
      }
      finally
      {
        if (myWriter != null)
        { myWriter.Close(); }
      }
      return aXmlString;
    }

    /// <summary>
    /// Repairs the object kind and the connection kind.
    /// </summary>
    /// <returns>task log</returns>
    public virtual TaskLog Repair()
    {
      TaskLog aLog = new TaskLog();

      // repair Object Kind 
      if (AvailableObjectKinds.Count > 0)
      {
        // Example: with available [Multiple, Referenced] and ObjectKind Single, the kind becomes
        // Multiple and the derived path data is cleared; a kind already in the list is left alone.
        if(!AvailableObjectKinds.Contains(ObjectKind))
        {
          ObjectKind = AvailableObjectKinds[0];
          this.InitializePath();
        }
      }
      else
      {
        // There is no InitializePath call in this branch, so path data stays even when the kind
        // changes to Single.
        ObjectKind = InformationCarrierObjectKind.Single;
      }

      // The check runs only when names are listed; a null current name, or one matching no listed
      // name ignoring case, counts as invalid, while FileLocal against fileLocal is accepted.
      if (AvailableConnectionKindUniqueNames.Count > 0 && (ConnectionKindUniqueName == null || AvailableConnectionKindUniqueNames.Any(x => x != null && x.ToLower() == ConnectionKindUniqueName.ToLower()) == false)) 
      {
        ConnectionKindUniqueName = AvailableConnectionKindUniqueNames[0];
        // The old connection configuration is replaced, not adjusted, so its settings are lost
        // whenever the connection kind changes.
        ConnectionConfiguration = new ConnectionConfiguration() { ConnectionKindUniqueName = ConnectionKindUniqueName};
      }

      // This method adds no entries, so the returned log is empty; derived types return it after
      // calling base.Repair.
      return aLog;
    }
  }
}
