using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
 /// <summary>
 /// A named group of a form, holding its named sections.
 /// </summary>
 [Serializable]
 public class DataFormAttributeGroup
 {
  private string myName = "";
  private List<DataFormAttributeSection> mySections = new List<DataFormAttributeSection>();

  [XmlAttribute("name")]
  public string Name { get { return myName; } set { myName = value; } }

  [XmlArray("sections")]
  [XmlArrayItem("section")]
  public List<DataFormAttributeSection> Sections { get { return mySections; } set { mySections = value; } }

  /// <summary>
  /// Exact, case-sensitive match, as for the group names; null when nothing matches.
  /// </summary>
  public DataFormAttributeSection GetAttributeSectionWithName(string aName)
  {
   foreach (DataFormAttributeSection lDataFormAttributeSection in Sections)
   {
    if (lDataFormAttributeSection.Name == aName) { return lDataFormAttributeSection; }
   }

   return null;
  }
 }
}
