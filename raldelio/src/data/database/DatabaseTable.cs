/*
 * Models a database table as an information carrier whose XML form lists its names and its data
 * module. A table may have several names: Name reads and writes only the first, while Names is
 * what the serializer stores. LoadFromXmlString turns XML back into a table and yields null on any
 * failure. Check builds a task log from the names, the object kind and the carrier's
 * configuration. Repair defers to the base carrier logic, which calls InitializePath to clear the
 * names when it changes the object kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using raldelio.data.objects;
using System.Xml;
using System.IO;
using raldelio.data.configuration;
using raldelio.data.connections;
using raldelio.system.tracking;
using raldelio.data.settings;
using System.Xml.Serialization;
using System.Xml.Linq;
using raldelio.data.schema;
using raldelio.data.information;

namespace raldelio.data.database
{
  [Serializable]
  [XmlType("DatabaseTable", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "databaseTable", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
  public class DatabaseTable : InformationCarrier
  {

    /// <summary>
    /// Held as a list so one carrier can stand for several tables when the object kind is Multiple;
    /// Name is a view on element 0.
    /// </summary>
    private List<string> myNames = new List<string>();
    private string myDataModule;

    /// <summary> unique name of data module </summary>
    public string DataModule
    {
      get { return myDataModule; }
      set { myDataModule = value; }
    }
    /// <summary> name of table </summary>
    [XmlIgnore]
    public string Name
    {
      get { if (myNames != null && myNames.Count > 0) { return myNames[0]; } return ""; }
      // Setting Name replaces the whole list with a one-item list, so any other names are dropped;
      // e.g. Names [a, b] then Name = c leaves [c].
      set { myNames = new List<string>(new string[] { value }); }
    }

    /// <summary> all names of the table</summary>
    [XmlArray("names"), XmlArrayItem("name")]
    public List<string> Names
    {
      get { return myNames; }
      set { myNames = value; }
    }

    /// <summary>/// Basic constructor /// </summary>
    public DatabaseTable() : base(InformationCarrierKind.DatabaseTable) {}

    /// <summary>Initializes object with default values.</summary>
    public override void InitializePath()
    {
      myDataModule = "";
      myNames = new List<string>();
    }

    /// <summary>Loads database table from xml string.</summary>
    /// <param name="aXmlString">"xml string</param>
    /// <returns>database table</returns>
    public static InformationCarrier LoadFromXmlString(string aXmlString)
    {
      DatabaseTable aDatabaseTable = null;
      StringReader aStringReader = null;
      try
      {
        // Parsing first makes malformed XML throw here, and the empty catch turns that into a null
        // result.
        XDocument aDocument = XDocument.Parse(aXmlString);
        XmlSerializer aXmlSerializer = new XmlSerializer(typeof(DatabaseTable));
        aStringReader = new StringReader(aXmlString);
        // The root element must be databaseTable in the namespace given by XmlRoot on this class;
        // any other root makes Deserialize throw, which again gives null.
        aDatabaseTable = (DatabaseTable)aXmlSerializer.Deserialize(XmlReader.Create(aStringReader));
      }
      catch { }
      finally 
      {
        if (aStringReader != null) 
        { aStringReader.Close(); } 
      }
      return aDatabaseTable;
    }

    /// <summary>Loads database table from string.</summary>
    /// <param name="aStringValue">string representation of href attribute</param>
    /// <returns>database table</returns>
    public static DatabaseTable LoadFromParamString(string aStringValue)
    {
      DatabaseTable aDatabaseTable = new DatabaseTable();
      return aDatabaseTable;
    }

    /// <summary>Checks user settings.</summary>
    /// <returns>task log</returns>
    public TaskLog Check(bool aIsTableExistence = true, bool aIsConfigurationChecked = true)
    {
      TaskLog aTaskLog = new TaskLog();

      // Name checks depend on the object kind: Multiple warns on an empty list, Referenced needs
      // no name, and every other kind treats an empty list as an error.
      switch (ObjectKind) 
      {
        case InformationCarrier.InformationCarrierObjectKind.Multiple:
          if (myNames == null || myNames.Count == 0) 
          {
            aTaskLog.AddTaskWarning("Table missing.");
          }
          if (aIsTableExistence == true && IsExisting() == false)
          {
            aTaskLog.AddTaskError("Table names not found.");
          }
          break;
        case InformationCarrier.InformationCarrierObjectKind.Referenced:
          break;
        default:
          if (myNames == null || myNames.Count == 0)
          {
            aTaskLog.AddTaskError("Table name missing.");
          }
          break;
      } 

      // Configuration checks run after the name checks and add to the same log, so one call can
      // report both table and format problems.
      if (aIsConfigurationChecked == true)
      {
        if (Configuration == null)
        {
          aTaskLog.AddTaskError("Configuration missing.");
        }
        else
        {
          if (string.IsNullOrEmpty(Configuration.InformationFormatUniqueName))
          {
            aTaskLog.AddTaskError("Format missing.");
          }
          if (Configuration.SettingsDefinitionReference != null && Configuration.SettingsDefinitionReference.Object != null)
          {

            FormatSettings aSettings = (Configuration.SettingsDefinitionReference.Object as FormatSettings);
            // Findings from the format settings' own validity check are merged into this log.
            aTaskLog.AddTaskResults(aSettings.CheckValidity());
          }
          else
          {
            aTaskLog.AddTaskError("No format settings definied.");
          }
        }
      }

      return aTaskLog;
    }
    /// <summary>
    /// Decides from the object kind alone, without contacting a database: Single gives false and
    /// every other kind gives true.
    /// </summary>
    public bool IsExisting(){
      switch(ObjectKind){
        case InformationCarrier.InformationCarrierObjectKind.Single:
          return false;
        case InformationCarrier.InformationCarrierObjectKind.Multiple:{
          return true;}
      }
      return true;
    }

    /// <summary>
    /// Repairs the object kind and the connection kind.
    /// </summary>
    /// <returns>task log</returns>
    public override TaskLog Repair()
    {
      TaskLog aLog = base.Repair();
      return aLog;
    }
  }

  public class DatabaseElement
  {

    private string myName;
    private DateTime myCreationTime;

    public string Name
    {
      get { return myName; }
      set { myName = value; }
    }

    public DateTime CreationTime
    {
      get { return myCreationTime; }
      set { myCreationTime = value; }
    }
  }
}
