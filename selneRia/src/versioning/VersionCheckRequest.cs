/*
 * Defines two XML-serializable data contracts for update checking. One describes the installed
 * module, its version and where its versioning information lives; the other carries an offered
 * version, its information text and its download location. XmlElement attributes fix the
 * camel-case element names, so renaming a property leaves the XML unchanged.
 */
using System;
using System.Xml.Serialization;


namespace selneRia.classes.versioning
{
  /// <summary>
  /// Version check request data contract
  /// </summary>
  public class UpdateCheckRequest
  {
    private string moduleName;
    private string currentVersion;
    private string versioningInformationFileUri;
    private int majorUpdateLevel;

    [XmlElement("moduleName")]
    public string ModuleName
    {
      get { return this.moduleName; }
      set { this.moduleName = value; }
    }

    [XmlElement("currentVersion")]
    public string CurrentVersion
    {
      get { return this.currentVersion; }
      set { this.currentVersion = value; }
    }

    [XmlElement("versioningInformationFileUri")]
    public string VersioningInformationFileUri
    {
      get { return this.versioningInformationFileUri; }
      set { this.versioningInformationFileUri = value; }
    }

    /// <summary>
    /// Being an int, this serializes as 0 when never assigned.
    /// </summary>
    [XmlElement("majorUpdateLevel")]
    public int MajorUpdateLevel
    {
      get { return this.majorUpdateLevel; }
      set { this.majorUpdateLevel = value; }
    }


    /// <summary>
    /// Parameterless constructor that XmlSerializer needs to create the object before filling its
    /// properties from XML.
    /// </summary>
    public UpdateCheckRequest()
    {
    }


    /// <summary>
    /// Fills every property from the product information; a null argument throws
    /// NullReferenceException at the first property read.
    /// </summary>
    public UpdateCheckRequest( products.ProductInformation aProductInformation )
    {
      string version = aProductInformation.Version;
      
      this.MajorUpdateLevel = aProductInformation.MajorUpdateLevel;
      this.ModuleName = aProductInformation.Name;
      this.CurrentVersion = version;
      this.VersioningInformationFileUri = aProductInformation.VersioningInformationFileUri;
    }
  }


  /// <summary> 
  /// Version update request data contract for for downloading and processing the result
  /// </summary>
  public class UpdateRequest
  {
    /// <summary>
    /// Backing fields for the properties below; no constructor sets them, so they stay null until
    /// assigned or deserialized.
    /// </summary>
    private string moduleName;
    private string newVersion;
    private string informationText;
    private string downloadUri;

    [XmlElement("moduleName")]
    public string ModuleName
    {
      get { return this.moduleName; }
      set { this.moduleName = value; }
    }

    [XmlElement("newVersion")]
    public string NewVersion
    {
      get { return this.newVersion; }
      set { this.newVersion = value; }
    }

    [XmlElement("informationText")]
    public string InformationText
    {
      get { return this.informationText; }
      set { this.informationText = value; }
    }

    [XmlElement("downloadUri")]
    public string DownloadUri
    {
      get { return this.downloadUri; }
      set { this.downloadUri = value; }
    }
  }
}
