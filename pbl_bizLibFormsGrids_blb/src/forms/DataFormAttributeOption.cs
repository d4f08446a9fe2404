using System;
using System.Xml.Serialization;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
 /// <summary>
 /// One choice offered by a form attribute: the stored value and the text shown for it.
 /// </summary>
 [Serializable]
 public class DataFormAttributeOption
 {
  private string myValue;
  private string myText;

  [XmlElement("value")]
  public string Value { get { return myValue; } set { myValue = value; } }

  [XmlElement("text")]
  public string Text { get { return myText; } set { myText = value; } }

  public DataFormAttributeOption() { }

  public DataFormAttributeOption(string aValue, string aText)
  {
   myValue = aValue;
   myText = aText;
  }
 }
}
