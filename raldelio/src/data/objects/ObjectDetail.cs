/*
 * Keeps a list of typed attributes whose names are compared without regard to case. Callers can
 * build it from name=value text, look attributes up, merge another detail into it, dump it as
 * indented text, save it as XML and copy it. AddAttribute keeps names unique by replacing, and
 * GetAttributeWithName is the lookup the other methods go through. Repair turns its modes into an
 * adding or removing pass through Update and then repairs each attribute against the template.
 * Update removes, adds and updates, in that order.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.Schema;
using raldelio.system.script;
using raldelio.system.tracking;

namespace raldelio.data.objects
{
  /// <summary>
  /// A collection of typed attributes (ObjectAttribute), the full model beside BasicObjectDetail.
  /// </summary>
  [Serializable()]
  [XmlRoot(ElementName = "object.detail", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
  [XmlType("ObjectDetail", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  public class ObjectDetail : MarshalByRefObject
  {
    private List<ObjectAttribute> myAttributes = new List<ObjectAttribute>();
    private string myDescription;

    [XmlElement("description")]
    public string Description
    {
      get { return myDescription; }
      set { myDescription = value; }
    }

    [XmlArray("attributes")]
    [XmlArrayItem("attribute")]
    public List<ObjectAttribute> Attributes
    {
      get
      {
        // The list is recreated when the setter or the XML serializer has left it null, so callers
        // can add to Attributes without a check.
        if (myAttributes == null) { myAttributes = new List<ObjectAttribute>(); }
        return myAttributes;
      }
      set { myAttributes = value; }
    }

    public ObjectDetail() { }

    public override object InitializeLifetimeService()
    {
      // A null lease keeps this remote object's lifetime from expiring.
      return null;
    }

    /// <summary>
    /// Builds a detail from a "name=value;name=value" string, one text attribute a pair.
    /// </summary>
    public static ObjectDetail Create(string aNameValuePairs)
    {
      ObjectDetail vObjectDetail = new ObjectDetail();
      if (aNameValuePairs != null)
      {
        foreach (string vPair in aNameValuePairs.Split(';'))
        {
          int vIndex = vPair.IndexOf('=');
          // Empty parts, parts with no '=' and parts starting with '=' are skipped, and only the
          // first '=' splits. For example, "a=1; b = 2;c;=x;u=p=q" gives a="1", b="2" and u="p=q".
          if (vIndex > 0)
          {
            // Because this goes through AddAttribute, a name given twice keeps its last value.
            vObjectDetail.AddAttribute(vPair.Substring(0, vIndex).Trim(), vPair.Substring(vIndex + 1).Trim());
          }
        }
      }
      return vObjectDetail;
    }

    #region Attributes

    public ObjectAttribute AddAttribute(ObjectAttribute aObjectAttribute)
    {
      // A null attribute or a null name adds nothing and returns null.
      if (aObjectAttribute == null || aObjectAttribute.Name == null)
        return null;

      // Any attribute with the same name, whatever its case, is dropped first. Adding "Color"
      // after "COLOR" therefore leaves one attribute, now at the end of the list.
      Attributes.RemoveAll(delegate (ObjectAttribute aAttribute) { return ((aAttribute.Name == null) ? false : aAttribute.Name.ToUpper().Equals(aObjectAttribute.Name.ToUpper())); });
      Attributes.Add(aObjectAttribute);
      return aObjectAttribute;
    }

    public ObjectAttribute AddAttribute(string aName, object aValue, ObjectAttributeValueType aValueType = ObjectAttributeValueType.Text)
    {
      return AddAttribute(new ObjectAttribute(aName, aValue, aValueType));
    }

    public void RemoveAttribute(string aName)
    {
      // Only the first match is removed; a list set from outside may still hold another attribute
      // with the same name.
      ObjectAttribute vAttribute = GetAttributeWithName(aName);
      if (vAttribute != null)
      {
        Attributes.Remove(vAttribute);
      }
    }

    public bool HasAttributeWithName(string aName)
    {
      return GetAttributeWithName(aName) != null;
    }

    /// <summary>
    /// Upper-cases both names to compare them and returns the first match. A null name, or an
    /// attribute with a null name, never matches.
    /// </summary>
    public ObjectAttribute GetAttributeWithName(string aName)
    {
      if (aName == null)
        return null;

      foreach (ObjectAttribute vAttribute in Attributes)
      {
        if (vAttribute.Name != null && vAttribute.Name.ToUpper().Equals(aName.ToUpper()))
          return vAttribute;
      }
      return null;
    }

    public ObjectAttribute GetAttributeWithGroupIdAndName(string aGroupId, string aName)
    {
      foreach (ObjectAttribute vAttribute in Attributes)
      {
        // A null group id and an empty one count as the same, with case ignored. The name must
        // match as in GetAttributeWithName, and a null name finds nothing.
        if (String.Equals(vAttribute.GroupId ?? "", aGroupId ?? "", StringComparison.OrdinalIgnoreCase)
          && vAttribute.Name != null && aName != null && vAttribute.Name.ToUpper().Equals(aName.ToUpper()))
          return vAttribute;
      }
      return null;
    }

    /// <summary>
    /// The attribute's value; null when no attribute has this name.
    /// </summary>
    public object GetAttributeValue(string aName, DataExpressionKind aDataExpressionKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null)
    {
      ObjectAttribute vAttribute = GetAttributeWithName(aName);
      // How the value is read, as a literal or through the interpreter with the given variables,
      // is left to the attribute.
      return (vAttribute == null) ? null : vAttribute.GetValue(aDataExpressionKind, aScriptInterpreter, someInterpretationVariables);
    }

    /// <summary>
    /// The attribute's value as a string; "" when no attribute has this name.
    /// </summary>
    public string GetAttributeStringValue(string aName, DataExpressionKind aDataExpressionKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null)
    {
      ObjectAttribute vAttribute = GetAttributeWithName(aName);
      return (vAttribute == null) ? "" : vAttribute.GetStringValue(aDataExpressionKind, aScriptInterpreter, someInterpretationVariables);
    }

    public List<string> GetAttributeStringValues(string aName, DataExpressionKind aDataExpressionKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null)
    {
      ObjectAttribute vAttribute = GetAttributeWithName(aName);
      // A missing attribute gives a new empty list rather than null.
      return (vAttribute == null) ? new List<string>() : vAttribute.GetStringValues(aDataExpressionKind, aScriptInterpreter, someInterpretationVariables);
    }

    #endregion //Attributes

    #region Repair and Update

    /// <summary>
    /// Adds a clone of each template attribute that is missing here (no mode, Full or
    /// AddItemsMissingInTarget), removes the attributes that the template lacks (Full or
    /// RemoveItemsMissingInSource) and repairs every attribute with its template one, if any.
    /// The results are also added to the given log.
    /// </summary>
    public TaskLog Repair(ObjectDetail aTemplateObjectDetail = null, List<ObjectAttribute.ObjectAttributeArea> someAttributeAreas = null, List<UpdateMode> someUpdateModes = null, TaskLog aTaskLog = null)
    {
      TaskLog vTaskLog = new TaskLog();
      if (aTemplateObjectDetail != null)
      {
        // The attributes themselves are repaired below, so only adding and removing go to Update.
        bool vIsFull = someUpdateModes != null && someUpdateModes.Contains(UpdateMode.Full);
        List<UpdateMode> vUpdateModes = new List<UpdateMode>();
        // Adding is requested when no mode list is given at all, with Full, or with
        // AddItemsMissingInTarget. An empty list is not null, so it requests nothing, unlike
        // Update, where an empty list means Full.
        if (someUpdateModes == null || vIsFull || someUpdateModes.Contains(UpdateMode.Incremental_AddItemsMissingInTarget))
          vUpdateModes.Add(UpdateMode.Incremental_AddItemsMissingInTarget);
        if (vIsFull || (someUpdateModes != null && someUpdateModes.Contains(UpdateMode.Incremental_RemoveItemsMissingInSource)))
          vUpdateModes.Add(UpdateMode.Incremental_RemoveItemsMissingInSource);
        // With only UpdateCommonItems, the list stays empty and Update is skipped. Update's log is
        // not kept here, because without UpdateCommonItems it records nothing.
        if (vUpdateModes.Count > 0)
          Update(aTemplateObjectDetail, null, vUpdateModes);
      }
      // Runs after Update, so clones just added from the template are also repaired against it. An
      // attribute with no match in the template, or every attribute when there is no template, is
      // repaired against null.
      foreach (ObjectAttribute vAttribute in Attributes)
      {
        ObjectAttribute vTemplateAttribute = (aTemplateObjectDetail == null) ? null : aTemplateObjectDetail.GetAttributeWithName(vAttribute.Name);
        vTaskLog.AddTaskResults(vAttribute.Repair(vTemplateAttribute, someAttributeAreas));
      }
      if (aTaskLog != null)
      {
        // The results go into the caller's log as well as being returned.
        aTaskLog.AddTaskResults(vTaskLog);
      }
      return vTaskLog;
    }

    /// <summary>
    /// Updates the common attributes from the source ones (Full or UpdateCommonItems), adds the
    /// source's attributes missing here (Full or AddItemsMissingInTarget) and removes the ones the
    /// source lacks (Full or RemoveItemsMissingInSource). No mode given means Full.
    /// </summary>
    public TaskLog Update(ObjectDetail aSourceObjectDetail, List<ObjectAttribute.ObjectAttributeArea> someAttributeAreas = null, List<UpdateMode> someUpdateModes = null)
    {
      TaskLog vTaskLog = new TaskLog();
      if (aSourceObjectDetail == null)
        return vTaskLog;
      if (someUpdateModes == null || someUpdateModes.Count == 0)
        someUpdateModes = new List<UpdateMode>() { UpdateMode.Full };
      bool vIsFull = someUpdateModes.Contains(UpdateMode.Full);

      if (vIsFull || someUpdateModes.Contains(UpdateMode.Incremental_RemoveItemsMissingInSource))
      {
        // Removal comes first, so attributes added from the source below are never checked. An
        // attribute here with a null name is always removed, because the lookup cannot match it.
        Attributes.RemoveAll(delegate (ObjectAttribute aAttribute) { return aSourceObjectDetail.GetAttributeWithName(aAttribute.Name) == null; });
      }
      foreach (ObjectAttribute vSourceAttribute in aSourceObjectDetail.Attributes)
      {
        ObjectAttribute vAttribute = GetAttributeWithName(vSourceAttribute.Name);
        if (vAttribute == null)
        {
          // A clone is added so that the two details do not share the same attribute.
          if (vIsFull || someUpdateModes.Contains(UpdateMode.Incremental_AddItemsMissingInTarget))
            AddAttribute(vSourceAttribute.Clone());
        }
        else if (vIsFull || someUpdateModes.Contains(UpdateMode.Incremental_UpdateCommonItems))
        {
          // Only this branch writes to the log; additions and removals leave no result.
          vTaskLog.AddTaskResults(vAttribute.Update(vSourceAttribute, someAttributeAreas));
        }
      }
      return vTaskLog;
    }

    #endregion //Repair and Update

    #region toText

    public string GetTextNode(string aNodeName, string aIndent)
    {
      string vString = "";
      // With node "detail" and no indent, the text starts "detail\n\tdetail:attributes\n",
      // followed by each attribute two tabs deeper under "detail:attributes:attribute".
      vString += aIndent + aNodeName + "\n";
      vString += "\t" + aIndent + aNodeName + ":attributes\n";
      foreach (ObjectAttribute vAttribute in Attributes)
      {
        vString += vAttribute.GetTextNode(aNodeName + ":attributes:attribute", "\t\t" + aIndent);
      }
      return vString;
    }

    #endregion //toText

    #region Load and Save

    public static ObjectDetail Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
    {
      // Reading is left to BasicObjectDetail; checking and logging follow its rules.
      return BasicObjectDetail.Load(aFilePath, aIsCheckXml, aLoadTaskLog);
    }

    public static ObjectDetail LoadFromXmlString(string aXmlString, bool aIsCheckXml, TaskLog aLoadTaskLog)
    {
      return BasicObjectDetail.LoadFromXmlString(aXmlString, aIsCheckXml, aLoadTaskLog);
    }

    public bool SaveXml(string aFilePath)
    {
      StreamWriter vStreamWriter = null;
      try
      {
        // A null or empty path writes nothing and ends in the final false.
        if (!String.IsNullOrEmpty(aFilePath))
        {
          string vDirectory = Path.GetDirectoryName(aFilePath);
          if (!String.IsNullOrEmpty(vDirectory) && !Directory.Exists(vDirectory))
          {
            // Missing folders are created first; a bare file name has no directory and goes to the
            // current one.
            Directory.CreateDirectory(vDirectory);
          }
          XmlSerializer vSerializer = new XmlSerializer(this.GetType());
          // Overwrites any existing file with UTF-8 text.
          vStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
          vSerializer.Serialize(vStreamWriter, this);
          return true;
        }
      }
      catch
      {
        // Any failure, whether from the folder, the serializer or the file, gives false instead of
        // an exception.
        return false;
      }
      finally
      {
        if (vStreamWriter != null)
        {
          // Runs on every path, including after return true, so the file is flushed and released.
          vStreamWriter.Close();
        }
      }
      return false;
    }

    public string ToXml()
    {
      string vResult = "";
      try
      {
        XmlSerializer vSerializer = new XmlSerializer(this.GetType());
        using (StringWriter vStringWriter = new StringWriter())
        {
          vSerializer.Serialize(vStringWriter, this);
          // The XML declaration says utf-16, because that is the encoding a StringWriter reports.
          vResult = vStringWriter.ToString();
        }
      }
      catch
      {
      }
      // The result is empty when serializing fails.
      return vResult;
    }

    #endregion //Load and Save

    #region Copy

    public ObjectDetail Clone()
    {
      ObjectDetail vClone = new ObjectDetail() { Description = Description };
      foreach (ObjectAttribute vAttribute in this.Attributes)
      {
        // Each attribute is cloned, so changing the copy leaves this detail as it was; the
        // description is the same string.
        vClone.Attributes.Add(vAttribute.Clone());
      }
      return vClone;
    }

    #endregion //Copy
  }
}
