/*
 * Keeps a name and a list of strings, reached through one property that never returns null, with
 * single-value helpers, a one-line text form and a copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace raldelio.data.objects
{
  /// <summary>
  /// A named attribute holding string values, the item of a BasicObjectDetail.
  /// </summary>
  [Serializable()]
  [XmlType("BasicObjectAttribute", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  public class BasicObjectAttribute : MarshalByRefObject
  {
    private string myName;
    private List<string> myValues = new List<string>();

    [XmlAttribute("name")]
    public string Name
    {
      get { return myName; }
      set { myName = value; }
    }

    [XmlArray("values")]
    [XmlArrayItem("value")]
    public List<string> Values
    {
      // The list is rebuilt when the setter or the XML serializer has left it null.
      get { if (myValues == null) { myValues = new List<string>(); } return myValues; }
      set { myValues = value; }
    }

    public BasicObjectAttribute() { }

    public BasicObjectAttribute(string aName, string aValue)
    {
      myName = aName;
      SetValue(aValue);
    }

    public override object InitializeLifetimeService()
    {
      // A null lease means the remote object's lifetime lease never expires.
      return null;
    }

    /// <summary>The first value, "" when there is none.</summary>
    public string GetValue()
    {
      return (Values.Count > 0 && Values[0] != null) ? Values[0] : "";
    }

    public void SetValue(string aValue)
    {
      // Replaces the list instead of changing it, so a list taken earlier from Values no longer
      // tracks this attribute.
      myValues = new List<string>() { aValue };
    }

    public void SetValues(List<string> someValues)
    {
      myValues = (someValues == null) ? new List<string>() : new List<string>(someValues);
    }

    public string GetTextNode(string aNodeName, string aIndent)
    {
      // Name "color" with values "red" and "blue" gives "color=red,blue" after the indent, the
      // node name and a colon.
      return aIndent + aNodeName + ":" + myName + "=" + String.Join(",", Values) + "\n";
    }

    public BasicObjectAttribute Clone()
    {
      return new BasicObjectAttribute() { Name = myName, Values = new List<string>(Values) };
    }
  }
}
