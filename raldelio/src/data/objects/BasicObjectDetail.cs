/*
 * Keeps a named, case-insensitive set of attributes for one object and moves it to and from XML
 * through XmlSerializer. Attributes are looked up by comparing upper-cased names, so adding a name
 * that already exists replaces the older entry. Load and LoadFromXmlString can first validate the
 * input against a fixed list of embedded schemas, collect any problems in a private task log, and
 * deserialize only when that log stays clean. The private log is then merged into the caller's
 * log. SaveXml and ToXml go the other way and report failure as false or an empty string instead
 * of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.Schema;

namespace raldelio.data.objects
{
  [Serializable()]
  [XmlRoot(ElementName = "object.detail", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
  [XmlType("BasicObjectDetail", Namespace="http://www.w3.org/2001/dkm.xsd")]
  public class BasicObjectDetail : MarshalByRefObject
  {
    /// <summary>
    /// Starts as an empty list, but the Attributes setter can replace it with null; the getter
    /// recreates it on read, while the methods below read the field directly.
    /// </summary>
    private List<BasicObjectAttribute> myAttributes = new List<BasicObjectAttribute>();

    [XmlArray("attributes")]
    [XmlArrayItem("attribute")]    
    public List<BasicObjectAttribute> Attributes
    {
      get { 
        if(myAttributes == null) { myAttributes = new List<BasicObjectAttribute>(); }
        return myAttributes; 
      }
      set { myAttributes = value; }
    }

    #region Constructors & Destructors

    public BasicObjectDetail() { }

    /// <summary>
    /// Each row supplies the name in index 0 and the value in index 1, so a row shorter than two
    /// entries throws IndexOutOfRangeException. Rows go through AddAttribute, so a later row with
    /// the same name, in any case, replaces an earlier one.
    /// </summary>
    public BasicObjectDetail(string[][] aDetailAttributeTable) : this()
    {
      if( aDetailAttributeTable != null) {
        foreach( string[] vAttributeRow in aDetailAttributeTable) {
          AddAttribute(vAttributeRow[0], vAttributeRow[1]);
        }
      }
    }

    #endregion //Constructors & Destructors

    /// <summary>
    /// For a MarshalByRefObject, returning null gives the remoting lease an unlimited lifetime, so
    /// a remote proxy to this object is not dropped when a lease runs out.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }

    #region Attributes

    public BasicObjectAttribute AddAttribute(BasicObjectAttribute aBasicObjectAttribute)
    {
      if( aBasicObjectAttribute == null )
        return null;

      // An attribute without a name is rejected with null and never stored, which keeps every
      // stored attribute reachable by name.
      if (aBasicObjectAttribute.Name != null)
      {
        // Name matching upper-cases both sides, so adding "COLOR" to a detail that already holds
        // "Color" removes "Color" first. The new attribute is then appended at the end rather than
        // put in the old position.
        myAttributes.RemoveAll(delegate(BasicObjectAttribute aAttribute) { return ((aAttribute.Name == null) ? false : aAttribute.Name.ToUpper().Equals(aBasicObjectAttribute.Name.ToUpper())); });
      }
      else
      {
        return null;
      }
      myAttributes.Add(aBasicObjectAttribute);
      return aBasicObjectAttribute;
    }

    public BasicObjectAttribute AddAttribute(string aName, string aValue)
    {
      BasicObjectAttribute vBasicObjectAttribute = new BasicObjectAttribute(aName, aValue);
      return AddAttribute(vBasicObjectAttribute);
    }

    /// <summary>
    /// Changes only an existing attribute; an unknown name is ignored rather than added.
    /// </summary>
    public void SetAttributeValue(string aName, string aValue)
    {
      BasicObjectAttribute vBasicObjectAttribute = GetAttributeWithName(aName);
      if (vBasicObjectAttribute != null)
      {
        vBasicObjectAttribute.SetValue(aValue);
      }
    }

    public void SetAttributeValue(string aName, List<string> someValues)
    {
      BasicObjectAttribute vBasicObjectAttribute = GetAttributeWithName(aName);
      if (vBasicObjectAttribute != null)
      {
        vBasicObjectAttribute.SetValues(someValues);
      }
    }

    public void RemoveAttribute(string aUniqueName)
    {
      if (aUniqueName == null) { return; }
      // Only the first match is removed. Breaking right after Remove also stops the foreach before
      // it would go on over the changed list.
      foreach (BasicObjectAttribute vAttribute in myAttributes)
      {
        if (vAttribute.Name == null) { continue; }
        if (vAttribute.Name.ToUpper().Equals(aUniqueName.ToUpper()))
        {
          myAttributes.Remove(vAttribute);
          break;
        };
      }
    }

    public bool HasAttributes()
    {
      return ( myAttributes.Count > 0 );
    }

    public BasicObjectAttribute GetAttributeWithName(string aName)
    {
      if (aName == null)
        return null;

      foreach (BasicObjectAttribute vAttribute in myAttributes) {
        if (vAttribute.Name != null)
        {
          if (vAttribute.Name.ToUpper().Equals(aName.ToUpper()))
            return vAttribute;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns "" both for a missing attribute and for one whose value is empty; use
    /// HasAttributeWithName to tell these apart.
    /// </summary>
    public string GetAttributeValue(string aName)
    {
      BasicObjectAttribute vAttribute = GetAttributeWithName(aName);
      if (vAttribute != null)
      {
        return vAttribute.GetValue();
      }
      return "";
    }

    public bool HasAttributeWithName(string aName)
    {
      return (GetAttributeWithName(aName) == null) == false;
    }

    #endregion //Attributes

    #region toText

    /// <summary>
    /// With aNodeName "detail" and aIndent "", this gives "detail\n\tdetail:attributes\n", and each
    /// attribute then writes its own lines under the name "detail:attributes:attribute" with indent
    /// "\t\t".
    /// </summary>
    public string GetTextNode(string aNodeName, string aIndent)
    {
      string vString = "";
      vString += aIndent + aNodeName + "\n";
      vString += "\t" + aIndent + aNodeName + ":attributes\n";
      foreach (BasicObjectAttribute vAttribute in Attributes)
      {
        vString += vAttribute.GetTextNode(aNodeName+":attributes:attribute","\t\t"+aIndent);
      }
      return vString;
    }

    #endregion //toText

    #region Load and Save

    public static ObjectDetail Load(string aFilePath, bool aIsCheckXml, raldelio.system.tracking.TaskLog aLoadTaskLog)
    {
      // Problems go into a local log first, so that the check further down sees only this load's
      // results and not earlier entries in the caller's log.
      raldelio.system.tracking.TaskLog vLoadTaskLog = new raldelio.system.tracking.TaskLog(raldelio.system.tracking.TaskLog.LogMode.Manual); 
      ObjectDetail vObjectDetail = new ObjectDetail();
      StreamReader vStreamReader = null;
      try
      {
        if (aIsCheckXml)
        {
          // A missing file or malformed XML throws here and is recorded by the catch below, so
          // Load returns an empty ObjectDetail instead of throwing.
          XDocument vXDocument = XDocument.Load(aFilePath);
          XmlSchemaSet vXmlSchemaSet = new XmlSchemaSet();
          raldelio.data.serialization.XsdLoader.LoadXmlSchemaSet(vXmlSchemaSet, System.Reflection.Assembly.Load("raldelio"), new List <String>(){
            "raldelio.data.xsd.ObjectDetail.xsd",
            "raldelio.data.xsd.BasicObjectAttribute.xsd",
            "raldelio.data.xsd.BasicObjectAttributeValueType.xsd",        
            "raldelio.data.xsd.GlobalBasicObjectAttribute.xsd",
            "raldelio.data.xsd.GlobalBasicObjectAttributeValue.xsd",
            "raldelio.data.xsd.GlobalBasicObjectAttributeValueType.xsd"});
          // Every schema violation calls this handler once and adds one high-criticality error,
          // which keeps the deserialization below from running.
          vXDocument.Validate(vXmlSchemaSet, delegate(Object sender, ValidationEventArgs args)
            {
              vLoadTaskLog.AddTaskError("Xml String not valid.", raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "", args.Message);
            });
        }
        // Runs when validation was skipped or raised no errors, warnings or exceptions.
        if (vLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings() == false)
        {
          XmlSerializer vXmlSerializer = new XmlSerializer(typeof(ObjectDetail));
          vStreamReader = new StreamReader(aFilePath);
          vObjectDetail = (ObjectDetail)vXmlSerializer.Deserialize(XmlReader.Create(vStreamReader));
        }
      }
      catch (Exception vException)
      {
        // On any failure the caller still gets the freshly constructed, empty ObjectDetail from
        // above, never null.
        vLoadTaskLog.AddTaskException(vException, raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "");
      }
      finally
      {
        if (vStreamReader != null)
        {
          vStreamReader.Close();
        }
      }

      // The caller's log is optional; when it is null, errors are still caught but not reported.
      if (aLoadTaskLog != null)
      {
        aLoadTaskLog.AddTaskResults(vLoadTaskLog);
      }
      return vObjectDetail; 
    }

    /// <summary>
    /// Works like Load but reads the XML from a string, so there is no file handle to close.
    /// </summary>
    public static ObjectDetail LoadFromXmlString(string aXmlString, bool aIsCheckXml, raldelio.system.tracking.TaskLog aLoadTaskLog)
    {
      raldelio.system.tracking.TaskLog vLoadTaskLog = new raldelio.system.tracking.TaskLog(raldelio.system.tracking.TaskLog.LogMode.Manual); 
      ObjectDetail vObjectDetail = new ObjectDetail();
      try
      {
        if (aIsCheckXml)
        {          
          XDocument vXDocument = XDocument.Parse(aXmlString);
          XmlSchemaSet vXmlSchemaSet = new XmlSchemaSet();
          raldelio.data.serialization.XsdLoader.LoadXmlSchemaSet(vXmlSchemaSet, System.Reflection.Assembly.Load("raldelio"), new List<String>(){
            "raldelio.data.xsd.ObjectDetail.xsd",
            "raldelio.data.xsd.BasicObjectAttribute.xsd",
            "raldelio.data.xsd.BasicObjectAttributeValueType.xsd",        
            "raldelio.data.xsd.GlobalBasicObjectAttribute.xsd",
            "raldelio.data.xsd.GlobalBasicObjectAttributeValue.xsd",
            "raldelio.data.xsd.GlobalBasicObjectAttributeValueType.xsd"});
          vXDocument.Validate(vXmlSchemaSet, delegate(Object sender, ValidationEventArgs args)
            {
              vLoadTaskLog.AddTaskError("Xml String not valid.", raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "", args.Message);
            });
        }
        if (vLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings() == false)
        {
          XmlSerializer vXmlSerializer = new XmlSerializer(typeof(ObjectDetail));
          StringReader vStringReader = new StringReader(aXmlString);
          vObjectDetail = (ObjectDetail)vXmlSerializer.Deserialize(XmlReader.Create(vStringReader));
        }
        
      }
      catch (Exception vException)
      {
        vLoadTaskLog.AddTaskException(vException, raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "");
      }
      
      if (aLoadTaskLog != null)
      {
        aLoadTaskLog.AddTaskResults(vLoadTaskLog);
      }
      return vObjectDetail; 
    }

    public bool SaveXml(string aFilePath)
    {
      StreamWriter vStreamWriter = null;
      try
      {
        // An empty path returns false without writing anything. A null path gets past this check,
        // but the StreamWriter constructor then throws and the catch returns false.
        if (aFilePath != "")
        {
          string vDirectory = Path.GetDirectoryName(aFilePath);
          // A path with no directory part gives an empty or null directory, and the file is
          // written relative to the current directory.
          if (!String.IsNullOrEmpty(vDirectory) && !Directory.Exists(vDirectory))
          {
            Directory.CreateDirectory(vDirectory);
          }

          // GetType() serializes the runtime type, so a derived instance keeps its own root
          // element and members.
          XmlSerializer vSerializer = new XmlSerializer(this.GetType());
          vStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
          vSerializer.Serialize(vStreamWriter, this);

          // The finally block still runs after this return and closes the writer, which flushes
          // the serialized text to the file.
          return true;
        }
      }
      catch
      {
        return false;
      }
      finally
      {
        if (vStreamWriter != null)
        {
          vStreamWriter.Close();
        }
      }
      return false;
    }

    public string ToXml()
    {
      string vResult = "";
      StringWriter vStringWriter = null;

      try
      {
        // Serializing to a StringWriter writes an XML declaration with encoding "utf-16", because
        // the writer's encoding is UTF-16. Any failure leaves the result as "".
        XmlSerializer vSerializer = new XmlSerializer(this.GetType());
        vStringWriter = new StringWriter();
        vSerializer.Serialize(vStringWriter, this);
        vResult = vStringWriter.ToString();
      }
      catch
      {
      }
      finally
      {
        if (vStringWriter != null)
        {
          vStringWriter.Close();
        }
      }
      return vResult;
    }

    #endregion //Load and Save

    #region Copy

    /// <summary>
    /// Always builds a plain BasicObjectDetail, even when called on a derived type. Each attribute
    /// is copied through its own Clone, so adding or removing attributes on the copy leaves this
    /// list unchanged.
    /// </summary>
    public BasicObjectDetail Clone()
    {
      BasicObjectDetail vClone = new BasicObjectDetail();
      foreach (BasicObjectAttribute vAttribute in this.Attributes)
      {
        vClone.Attributes.Add(vAttribute.Clone());
      }
      return vClone;
    }
    #endregion //Copy
  }
}
