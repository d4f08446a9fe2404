/*
 * Models one or more emails as an information carrier whose XML form holds the email ids and
 * attachment file names. EmailUniqueId is a single-value view on the first id. GetDefaultTitle
 * builds a display title from the ids according to the object kind, and Check inspects only the
 * carrier's configuration and format settings. LoadFromXmlString restores an email from XML or
 * yields null on any failure. Repair relies on the base carrier, which calls InitializePath to
 * reset both lists when it changes the object kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using raldelio.data.objects;
using System.Xml;
using System.IO;
using raldelio.data.configuration;
using raldelio.system.tracking;
using System.Net.Mail;
using raldelio.data.settings;
using System.Xml.Serialization;
using System.Xml.Linq;
using raldelio.data.information;
using raldelio.data.connections;


namespace raldelio.data.emails
{
  [Serializable]
  [XmlType("Email", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  [XmlRoot(ElementName = "email", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
  public class Email : InformationCarrier
  {
    private List<string> myEmailUniqueIds = new List<string>();
    private List<string> myAttachementFileNames = new List<string>();

    [XmlIgnore]
    /// <summary> unique Id of email </summary>
    public string EmailUniqueId{
      get { if (myEmailUniqueIds != null && myEmailUniqueIds.Count > 0) { return myEmailUniqueIds[0]; } return ""; }
      // Assigning replaces all stored ids with a one-item list, so a Multiple carrier set this way
      // keeps only the new id.
      set { myEmailUniqueIds = new List<string>(new string[] { value }); }
    }

    [XmlArray("emailUniqueIds"), XmlArrayItem("emailUniqueId")]
    /// <summary> IDs of emails </summary>
    public List<string> EmailUniqueIds
    {
      get { return myEmailUniqueIds; }
      set { myEmailUniqueIds = value; }
    }

    [XmlArray("attachementFileNames"), XmlArrayItem("attachementFileName")]
    public List<string> AttachementFileNames
    {
      get { return myAttachementFileNames; }
      set { myAttachementFileNames = value; }
    }

    /// <summary> Basic constructor </summary>
    public Email() : base(InformationCarrierKind.Email) {}

    /// <summary>
    /// Unlike the table check, there are no object-kind rules here; with aIsConfigurationChecked
    /// false the returned log is always empty.
    /// </summary>
    public TaskLog Check(bool aIsConfigurationChecked = true)
    {
      TaskLog aTaskLog = new TaskLog();

      // test configuration
      if (aIsConfigurationChecked == true)
      {
        if (Configuration == null)
        {
          aTaskLog.AddTaskError("Configuration missing.");
        }
        else
        {

          // test format
          if (string.IsNullOrEmpty(Configuration.InformationFormatUniqueName))
          {
            aTaskLog.AddTaskError("Format missing.");
          }

          // test settings
          if (Configuration.SettingsDefinitionReference != null && Configuration.SettingsDefinitionReference.Object != null)
          {
            FormatSettings formatSettings = (Configuration.SettingsDefinitionReference.Object as FormatSettings);
            aTaskLog.AddTaskResults(formatSettings.CheckValidity());
          }
          else
          {
            aTaskLog.AddTaskError("No format settings definied.");
          }
        }
      }
      return aTaskLog;
    }

    public override string GetDefaultTitle()
    {
      string aResult = "Email";
      if (ObjectKind == InformationCarrierObjectKind.Single)
      {
        if (!string.IsNullOrEmpty(EmailUniqueId)) {  aResult += "_" + EmailUniqueId; }
      }
      else if (ObjectKind == InformationCarrierObjectKind.Multiple)
      {
        // Only the file-name part of the first two ids appears, and a third id adds an ellipsis;
        // e.g. ids [in/a.eml, b.eml, c.eml] give Email_a.eml,b.eml,... .
        if (myEmailUniqueIds.Count > 0 && !string.IsNullOrEmpty(myEmailUniqueIds[0])) { aResult += "_" + Path.GetFileName(myEmailUniqueIds[0]); }
        if (myEmailUniqueIds.Count > 1 && !string.IsNullOrEmpty(myEmailUniqueIds[1])) { aResult += "," + Path.GetFileName(myEmailUniqueIds[1]); }
        if (myEmailUniqueIds.Count > 2 && !string.IsNullOrEmpty(myEmailUniqueIds[2])) { aResult += ",..."; }
      }
      else
      {
        // For any other kind the title stays Email, because Path.GetFileName returns a name
        // without separators unchanged.
        aResult = Path.GetFileName(aResult);
      }
      return aResult;
    }

    /// <summary>Initializes object with default values.</summary>
    public override void InitializePath()
    {
      // Fresh lists rather than Clear, so lists handed out earlier through the properties keep
      // their contents.
      myEmailUniqueIds = new List<string>();
      myAttachementFileNames = new List<string>();
    }

    /// <summary>Loads email from xml string.</summary>
    /// <param name="aXmlString">"xml string</param>
    /// <returns>email</returns>
    public static InformationCarrier LoadFromXmlString(string aXmlString)
    {
      Email aEmail = null;
      StringReader aStringReader = null;
      try
      {
        // Parsing first makes malformed XML throw inside the try, so the caller gets null instead
        // of an exception.
        XDocument aDocument = XDocument.Parse(aXmlString);
        XmlSerializer aXmlSerializer = new XmlSerializer(typeof(Email));
        aStringReader = new StringReader(aXmlString);
        aEmail = (Email)aXmlSerializer.Deserialize(XmlReader.Create(aStringReader));
      }
      catch { }
      finally
      {
        if (aStringReader != null)
        { aStringReader.Close(); }
      }
      return aEmail;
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

  /// <summary>
  /// Adds nothing to MailMessage, so it behaves exactly like the base mail message class.
  /// </summary>
  public class EmailElement: MailMessage
  {
  }
}
