using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.settings;
using raldelio.system.tracking;

namespace raldelio.data.repository
{
  /// <summary>
  /// A file (or files, or a folder with a filter) of a repository, carried as information like a
  /// DatabaseTable. Relative paths are resolved against RelativePath.
  /// </summary>
  [Serializable]
  [XmlType("RepositoryFile", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "repositoryFile", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
  public class RepositoryFile : InformationCarrier
  {
    /// <summary>
    /// Path and Paths share this list, and Path reads or replaces only its first entry.
    /// </summary>
    private List<string> myPaths = new List<string>();
    private string myFilter = "";
    private string myRelativePath = "";

    /// <summary> path of the file (or of the folder)</summary>
    [XmlIgnore]
    public string Path
    {
      get { if (myPaths != null && myPaths.Count > 0) { return myPaths[0]; } return ""; }
      set { myPaths = new List<string>(new string[] { value }); }
    }

    /// <summary> all paths of the files</summary>
    [XmlArray("paths"), XmlArrayItem("path")]
    public List<string> Paths
    {
      get { return myPaths; }
      set { myPaths = value; }
    }

    /// <summary> file name filter of a folder, as "*.csv"</summary>
    [XmlElement("filter")]
    public string Filter
    {
      get { return myFilter; }
      set { myFilter = value; }
    }

    /// <summary> folder that relative paths are resolved against</summary>
    [XmlIgnore]
    public string RelativePath
    {
      get { return myRelativePath; }
      set { myRelativePath = value; }
    }

    public RepositoryFile() : base(InformationCarrierKind.RepositoryFile) { }

    public RepositoryFile(string aPath) : this()
    {
      Path = aPath;
    }

    /// <summary>A new attribute that holds a repository file.</summary>
    public static ObjectAttribute CreateObjectAttribute()
    {
      ObjectAttribute vObjectAttribute = new ObjectAttribute() { InformationCarrierKind = InformationCarrierKind.RepositoryFile, ValueType = ObjectAttributeValueType.Object };
      vObjectAttribute.SetValue(new RepositoryFile());
      return vObjectAttribute;
    }

    /// <summary>The absolute path of the first path.</summary>
    public string GetPath()
    {
      return GetAbsolutePath(Path, RelativePath);
    }

    /// <summary>The path itself when it is rooted or when no reference folder is given, else the
    /// path combined with the reference folder.</summary>
    public static string GetAbsolutePath(string aPath, string aRelativePath)
    {
      if (String.IsNullOrEmpty(aPath) || String.IsNullOrEmpty(aRelativePath) || System.IO.Path.IsPathRooted(aPath))
        return aPath;
      return System.IO.Path.GetFullPath(System.IO.Path.Combine(aRelativePath, aPath));
    }

    public static List<string> GetAbsolutePath(List<string> somePaths, string aRelativePath)
    {
      if (somePaths == null)
        return null;
      return somePaths.ConvertAll(vPath => GetAbsolutePath(vPath, aRelativePath));
    }

    public override void InitializePath()
    {
      myPaths = new List<string>();
      myFilter = "";
    }

    public override InformationCarrier Clone()
    {
      RepositoryFile vClone = new RepositoryFile()
      {
        Paths = (myPaths == null) ? null : new List<string>(myPaths),
        Filter = Filter,
        RelativePath = RelativePath,
        ObjectKind = ObjectKind,
        AvailableObjectKinds = new List<InformationCarrierObjectKind>(AvailableObjectKinds),
        AvailableConnectionKindUniqueNames = new List<string>(AvailableConnectionKindUniqueNames),
        ConnectionKindUniqueName = ConnectionKindUniqueName,
        ConnectionConfiguration = ConnectionConfiguration,
        Configuration = Configuration != null ? Configuration.Clone() : null,
        PropertyStatement = PropertyStatement != null ? PropertyStatement.Clone() : null
      };
      return vClone;
    }

    /// <summary>Loads a repository file from xml string; null when it cannot be read.</summary>
    public static RepositoryFile LoadFromXmlString(string aXmlString)
    {
      RepositoryFile vRepositoryFile = null;
      try
      {
        XmlSerializer vXmlSerializer = new XmlSerializer(typeof(RepositoryFile));
        using (StringReader vStringReader = new StringReader(aXmlString))
        {
          vRepositoryFile = (RepositoryFile)vXmlSerializer.Deserialize(XmlReader.Create(vStringReader));
        }
      }
      catch { }
      return vRepositoryFile;
    }

    /// <summary>Whether the file (Single), every file (Multiple) or the folder (a container) exists.</summary>
    public bool IsExisting()
    {
      switch (ObjectKind)
      {
        case InformationCarrierObjectKind.MultipleInContainer:
          return Directory.Exists(GetPath());
        case InformationCarrierObjectKind.Multiple:
          foreach (string vPath in GetAbsolutePath(myPaths, RelativePath))
          {
            if (!File.Exists(vPath)) { return false; }
          }
          return true;
        case InformationCarrierObjectKind.Referenced:
          return true;
        default:
          return File.Exists(GetPath());
      }
    }

    /// <summary>Checks user settings.</summary>
    public TaskLog Check(bool aIsFileExistenceChecked = true, bool aIsConfigurationChecked = true)
    {
      TaskLog aTaskLog = new TaskLog();

      if (ObjectKind != InformationCarrierObjectKind.Referenced)
      {
        if (myPaths == null || myPaths.Count == 0 || String.IsNullOrEmpty(Path))
        {
          aTaskLog.AddTaskError("File path missing.");
        }
        else if (aIsFileExistenceChecked == true && IsExisting() == false)
        {
          aTaskLog.AddTaskError("File '" + GetPath() + "' not found.");
        }
      }

      if (aIsConfigurationChecked == true)
      {
        if (Configuration == null)
        {
          aTaskLog.AddTaskError("Configuration missing.");
        }
        else if (string.IsNullOrEmpty(Configuration.InformationFormatUniqueName))
        {
          aTaskLog.AddTaskError("Format missing.");
        }
        else if (Configuration.SettingsDefinitionReference != null && Configuration.SettingsDefinitionReference.Object is FormatSettings)
        {
          aTaskLog.AddTaskResults(((FormatSettings)Configuration.SettingsDefinitionReference.Object).CheckValidity());
        }
      }

      return aTaskLog;
    }
  }
}
