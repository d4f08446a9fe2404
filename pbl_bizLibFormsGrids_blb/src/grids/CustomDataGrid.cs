/*
 * Holds a grid definition with an id, name, description and an ordered list of columns. Columns
 * can be found by name or by bound data field.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using raldelio.data;
using raldelio.data.controls;
using raldelio.data.information;
using raldelio.system.script;

namespace pbl_bizLibFormsGrids_blb.classes.grids
{
 public class CustomDataGrid
 {
 private string myId = null;
 private string myName = null;
 private string myDescription = null;
 private List<CustomDataColumn> myDataColumns = new List<CustomDataColumn>();
 
 public string Id { get { return myId; } set { myId = value; } }
 public string Name { get { return myName; } set { myName = value; } }
 [Localizable(true)]
 public string Description { get { return myDescription; } set { myDescription = value; } }
 
 [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
 public List<CustomDataColumn> DataColumns { get { return myDataColumns; } set { myDataColumns = new List<CustomDataColumn>(value); } }

 public CustomDataGrid() { }
 
 public CustomDataColumn GetCustomDataColumnWithName(string aName)
 {
  foreach (CustomDataColumn lDataColumn in DataColumns)
  {
       // Upper-cases both sides, so "total" finds "Total"; returns the first match or null. Every
       // column scanned before a match needs a non-null Name.
       if (lDataColumn.Name.ToUpper().Equals(aName.ToUpper())) { return lDataColumn; }
  }
  
  return null;
 }
  
 /// <summary>
 /// Same rules as the name lookup, applied to BoundDataField. A column with no bound field is skipped
 /// during the scan.
 /// </summary>
 public CustomDataColumn GetCustomDataColumnWithBoundDataFieldId(string aDbDataFieldId)
 {
  foreach (CustomDataColumn lDataColumn in DataColumns)
  {
       if (lDataColumn.BoundDataField != null && lDataColumn.BoundDataField.ToUpper().Equals(aDbDataFieldId.ToUpper())) { return lDataColumn; }
  }
  
  return null;
 }
}
}
