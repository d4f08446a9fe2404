using System;
using System.Xml.Serialization;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
 /// <summary>
 /// A named section of a form attribute group.
 /// </summary>
 [Serializable]
 public class DataFormAttributeSection
 {
  private string myName = "";

  [XmlAttribute("name")]
  public string Name { get { return myName; } set { myName = value; } }
 }
}
