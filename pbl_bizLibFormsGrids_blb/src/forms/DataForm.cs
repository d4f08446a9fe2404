/*
 * Holds an XML-serializable form definition made of named attributes, attribute groups and a
 * cascade display statement, and moves values between those attributes and data sources. Values
 * come in from the first row of a database query or from nodes under an XML root. Attributes that
 * get no value from the source fall back to their scripted default expressions. Values go back out
 * into query fields, or into an ObjectDetail, a text dump or a saved answer. Most of these paths
 * use the session manager, so a form built with the parameterless constructor needs
 * SetSessionManager first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using raldelio.data;
using raldelio.data.connections;
using raldelio.data.controls;
using raldelio.data.information;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tracking;
using pbl_bizLibSession_blb.classes;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
 /// <summary>
 /// Maps the class to the XML root element "dataForm" in the given namespace; each public property
 /// carries the element or attribute name it serializes under.
 /// </summary>
 [Serializable]
 [XmlRoot(ElementName = "dataForm", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
 [XmlType("DataForm", Namespace = "http://www.w3.org/2001/dkm.xsd")]
 public class DataForm
 {
  /// <summary>
  /// Supplies the script interpreter, data module dictionary, connection manager and current
  /// visitor; it is null after the parameterless constructor and is not part of the serialized
  /// state.
  /// </summary>
  [NonSerialized] private SessionManager mySessionManager;
  
  private string myName = "";
  private string mySequenceName = "";
  private string myDescription = null;
  private DataFormMode myMode;
  private InformationPersistenceLevel myContextPersistenceLevel;
  private string myEntity = null;
  /// <summary>
  /// Both lists start empty rather than null, so the Add methods and lookups work on a freshly
  /// built form.
  /// </summary>
  private List<DataFormAttribute> myAttributes = new List<DataFormAttribute>();
  private List<DataFormAttributeGroup> myAttributeGroups = new List<DataFormAttributeGroup>();
  private DataFormCascadeDisplayStatement myCascadeDisplayStatement;

  public enum FormBoxMode
  {
     None = 0, Insert = 1, Edit = 2, Editing = 3, View = 4, ViewOnly = 5, Search = 6, QuickSearch = 7, Select = 8
  }

  //FIELDS ACCESSORS

  [XmlAttribute("name")]
  public string Name{  get {return myName; }  set {myName = value;}   }

  [XmlAttribute("sequenceName")]
  public string SequenceName
  {
   get { return mySequenceName; }   set { mySequenceName = value; }
  }

  [XmlElement("description")]
  public string Description
  {
   get { return myDescription; }   set { myDescription = value; }
  }

  [XmlElement("mode")]
  public DataFormMode Mode { get {return myMode;} set { myMode = value;} }

  [XmlElement("contextPersistenceLevel")]
  public InformationPersistenceLevel ContextPersistenceLevel { get {return myContextPersistenceLevel;} set { myContextPersistenceLevel = value;} }

  [XmlElement("entity")]
  public string Entity { get { return myEntity; } set { myEntity = value; } }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [XmlArray("attributes")]
  [XmlArrayItem("attribute")]
  public List<DataFormAttribute> Attributes { get { return myAttributes; } set { myAttributes = new List<DataFormAttribute>(value); } }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [XmlArray("attributeGroups")]
  [XmlArrayItem("attributeGroup")]
  public List<DataFormAttributeGroup> AttributeGroups { get { return myAttributeGroups; } set { myAttributeGroups = new List<DataFormAttributeGroup>(value); } }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [XmlElement("cascadeDisplayStatement")]
  public DataFormCascadeDisplayStatement CascadeDisplayStatement   {    get { return myCascadeDisplayStatement; } set { myCascadeDisplayStatement = value; }  }


  /// <summary>
  /// ReadOnly is value 0, so it is the mode of a new form until Mode is set.
  /// </summary>
  public enum DataFormMode { ReadOnly = 0, Edition = 1 }

  //CONSTRUCTORS
  public DataForm() { }

  public DataForm(SessionManager aSessionManager)
  {
   mySessionManager = aSessionManager;
  }


  /// <summary>
  /// Attaches the session manager to forms created without one, for example by XML deserialization.
  /// </summary>
  public void SetSessionManager(SessionManager aSessionManager)
  {
   mySessionManager = aSessionManager;
  }

  //ADD METHODS
  public void AddAttribute(DataFormAttribute aDataFormAttribute) { Attributes.Add(aDataFormAttribute); }
  /// <summary>
  /// No duplicate check is made; the lookups below return the first match in list order.
  /// </summary>
  public void AddAttributeGroup(DataFormAttributeGroup aDataFormAttributeGroup) { AttributeGroups.Add(aDataFormAttributeGroup); }

  //BROWSE METHODS

  public DataFormAttribute GetAttributeWithName(string aName)
  {
   // Compares upper-cased names, so "city" finds "City"; returns null when nothing matches.
   foreach (DataFormAttribute lDataFormAttribute in Attributes)
   {
    if (lDataFormAttribute.Name.ToUpper().Equals(aName.ToUpper())) { return lDataFormAttribute; }
   }
   
   return null;
  }

  public DataFormAttribute GetAttributeWithBoundDataField(string aDbDataFieldName)
  {
   foreach (DataFormAttribute lDataFormAttribute in Attributes)
   {
    // Case-insensitive first match on the bound database field name; UpdateDataQueryFieldValues
    // relies on this to pair query fields with attributes.
    if (lDataFormAttribute.BoundDataField.ToUpper().Equals(aDbDataFieldName.ToUpper())) { return lDataFormAttribute; }
   }

   return null;
  }

  public DataFormAttributeGroup GetAttributeGroupWithName(string aName)
  {
   foreach (DataFormAttributeGroup lDataFormAttributeGroup in AttributeGroups)
   {
    // Unlike the attribute lookups, group names are compared exactly and case-sensitively.
    if (lDataFormAttributeGroup.Name == aName) { return lDataFormAttributeGroup; }
   }

   return null;
  }

  public DataFormAttributeSection GetAttributeSectionWithName(string aGroupName, string aSectionName)
  {
   foreach (DataFormAttributeGroup lDataFormAttributeGroup in AttributeGroups)
   {
    // If a group with this name lacks the section, the scan continues to any later group with the
    // same name.
    if (lDataFormAttributeGroup.Name == aGroupName)
    {
     DataFormAttributeSection lDataFormAttributeSection = lDataFormAttributeGroup.GetAttributeSectionWithName(aSectionName);
     if (lDataFormAttributeSection != null) { return lDataFormAttributeSection; }
    }
   }

   return null;
  }
  
  
  /// <summary>
  /// Loads values from the first row of the select query; unbound attributes, or all attributes
  /// when no row is read, take their defaults; errors are recorded in the returned log.
  /// </summary>
  public TaskLog UpdateAttributeValues(DbDataQuery aSelectDbDataQuery)
  {
   // Manual log mode lets the results of the open and execute calls be merged into one log that
   // the caller inspects.
   TaskLog lTaskLog = new TaskLog(TaskLog.LogMode.Manual);
   lTaskLog.Task_SetGeneralProperties("UPDATE_ATTRIBUTEVALUES", "Update the attribute values of a dataform from database.", "");
   
   // With no query the attributes are left untouched and an empty log is returned.
   if (aSelectDbDataQuery == null) { return lTaskLog; }
   
   //Open Source Data Base
   bool lIsInformationRetreive = false;
   bool lIsConnection = false;
   OleDbDataReader lDataRecordsReader = null;
   Hashtable lInheritedParameterTable = new Hashtable();
   // DATABASE_KIND is passed to every expression evaluation so scripts can produce
   // database-specific literals.
   lInheritedParameterTable.Add("DATABASE_KIND", mySessionManager.ApplicationManager.DataModuleDictionary.GetDatabaseKind(aSelectDbDataQuery.DataModule));
   
   // Resolves id field expressions to literals before execution. The evaluated text becomes the
   // script of a new DataExpression, which is evaluated again as a literal without an interpreter.
   if (aSelectDbDataQuery is DbDataQuerySimple)
   {
    foreach (raldelio.data.database.DbField lDbIdField in ((DbDataQuerySimple)aSelectDbDataQuery).IdFields)
    {
	   if (lDbIdField.Value != null) 
	   { 
	    DataExpression lValue = new DataExpression();
		lValue.Script = lDbIdField.Value.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	    lDbIdField.SetLiteralValue(lValue.GetValue(DataExpressionKind.Literal)); 
	   }
    }
   }
    
   if (mySessionManager != null) 
   {
    // An open failure stops the query from running; attributes then fall through to their
    // defaults.
    lTaskLog.AddTaskResults(mySessionManager.DbConnectionManager.OpenDataModule(aSelectDbDataQuery.DataModule, BasicConnectionKind.OleDb)); 
    
	if (!lTaskLog.HasTaskErrorsOrExceptions())
    {
     lIsConnection = true;
	 // The reader is returned through the ref argument and is only read when the log shows no
	 // errors.
	 lTaskLog.AddTaskResults(mySessionManager.DbConnectionManager.ExecuteDbDataQuery(aSelectDbDataQuery, ref lDataRecordsReader));
     // Only the first row is used; lIsInformationRetreive is true only when the query succeeded
     // and returned at least one row.
     if (!lTaskLog.HasTaskErrorsOrExceptions() && lDataRecordsReader.Read()) { lIsInformationRetreive = true; }
    }    
   }
   
   //Update Form Attributes   
   foreach (DataFormAttribute lDataFormAttribute in myAttributes)
   {
    // Resolves the id fields of the attribute's own query using that query's database kind.
    if (lDataFormAttribute.DataQuery != null)
    {
     lInheritedParameterTable = new Hashtable();
     lInheritedParameterTable.Add("DATABASE_KIND", mySessionManager.ApplicationManager.DataModuleDictionary.GetDatabaseKind(lDataFormAttribute.DataQuery.DataModule));
     foreach (raldelio.data.database.DbField lDbIdField in lDataFormAttribute.DataQuery.IdFields)
     {
      if (lDbIdField.Value != null)
      {
       string lLiteralValue = lDbIdField.Value.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
       lDbIdField.SetLiteralValue(lLiteralValue);
      }
     }
    }

    // A bound attribute takes the row value only when a row was read; otherwise it goes to the
    // default branch.
    if (lIsInformationRetreive & (lDataFormAttribute.BoundDataField != null))
    {
	 DbField lDbDataField = aSelectDbDataQuery.GetFieldWithBoundFieldName(lDataFormAttribute.BoundDataField);
     // The bound field must also appear in the select query; if it does not, the attribute keeps
     // its current value and gets no default.
     if (lDbDataField != null)
     {
      // The reader column is looked up by the bound field name; a DBNull column yields an empty
      // string through ToString.
      lDataFormAttribute.SetValue(lDataRecordsReader[lDataFormAttribute.BoundDataField].ToString());
     }
    }
    else
    {
     lInheritedParameterTable = new Hashtable();
     if (aSelectDbDataQuery != null)
     {
      lInheritedParameterTable.Add("DATABASE_KIND", mySessionManager.ApplicationManager.DataModuleDictionary.GetDatabaseKind(aSelectDbDataQuery.DataModule));
     }

     // Control types not listed here keep their existing value.
     switch (lDataFormAttribute.ControlType)
     {
  	  case DataControlType.TextBox:
      case DataControlType.Auto:
      case DataControlType.Custom:
      case DataControlType.CheckBox:
      case DataControlType.ComboBox:
      case DataControlType.ListBox:
      case DataControlType.MemoTextBox:
      if (lDataFormAttribute.DefaultValue != null)
       {
        DataExpression lValue = new DataExpression();
		lValue.Script = lDataFormAttribute.DefaultValue.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	    lDataFormAttribute.SetValue(lValue.GetValue(DataExpressionKind.Literal));
       }
       break;
       
      // Labels use DefaultText instead of DefaultValue.
      case DataControlType.Label:
       if (lDataFormAttribute.DefaultText != null)
       {
	    DataExpression lValue = new DataExpression();
		lValue.Script = lDataFormAttribute.DefaultText.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	    lDataFormAttribute.SetValue(lValue.GetValue(DataExpressionKind.Literal));
       }
       break;
      }
     }
   }
    
   // Close is called only when the data module opened without errors, so a failed open is not
   // closed.
   if (lIsConnection) { mySessionManager.DbConnectionManager.Close(); }
      
   return lTaskLog;
  }
  
  /// <summary>
  /// Loads values from nodes under the XML root through each attribute's XPath; unbound attributes
  /// take their defaults.
  /// </summary>
  public TaskLog UpdateAttributeValues(XmlNode aRootXmlNode, XmlNamespaceManager aXmlNamespaceManager)
  {
   TaskLog lTaskLog = new TaskLog(TaskLog.LogMode.Manual);
   lTaskLog.Task_SetGeneralProperties("UPDATE_ATTRIBUTEVALUES", "Update the attribute values of a dataform from Xml file.", "");
   
   if (aRootXmlNode == null) { return lTaskLog; }
    
   // Every exception in the loop is caught and logged with high criticality, so the caller sees
   // failures only through the returned log.
   try
   {
    bool lIsXmlNodeRetreive = false;
    // A null namespace manager alone sends every attribute to the default branch.
    if ((aRootXmlNode != null) & (aXmlNamespaceManager != null)) {  lIsXmlNodeRetreive = true; }
   
    //Update Form Attributes   
    foreach (DataFormAttribute lDataFormAttribute in myAttributes)
    {
     if (lIsXmlNodeRetreive & (lDataFormAttribute.BoundXmlNodeXPath != null))
     {
	  // The XPath is itself treated as an expression and evaluated as a literal before it is used
	  // in SelectSingleNode.
	  DataExpression lBoundXmlNodeXPath = new DataExpression(null, lDataFormAttribute.BoundXmlNodeXPath);
      String lLiteralBoundXmlNodeXPath = lBoundXmlNodeXPath.GetValue(DataExpressionKind.Literal);
      XmlNode lXmlNode = null;
      lXmlNode = aRootXmlNode.SelectSingleNode(lLiteralBoundXmlNodeXPath, aXmlNamespaceManager);
	  // A missing node leaves the attribute value unchanged.
	  if (lXmlNode != null) { lDataFormAttribute.SetValue(lXmlNode.InnerText); }
     }
     else
     {
	  // Defaults here are evaluated with an empty parameter table, with no DATABASE_KIND entry.
	  Hashtable lInheritedParameterTable = new Hashtable();
	
      switch (lDataFormAttribute.ControlType)
      {
  	   case DataControlType.TextBox:
       case DataControlType.Auto:
       case DataControlType.Custom:
       case DataControlType.CheckBox:
       case DataControlType.ComboBox:
       case DataControlType.ListBox:
       case DataControlType.MemoTextBox:
        if (lDataFormAttribute.DefaultValue != null)
        {
         DataExpression lValue = new DataExpression();
	     lValue.Script = lDataFormAttribute.DefaultValue.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	     lDataFormAttribute.SetValue(lValue.GetValue(DataExpressionKind.Literal));
        }
        break;
       
       case DataControlType.Label:
        if (lDataFormAttribute.DefaultText != null)
        {
	     DataExpression lValue = new DataExpression();
		 lValue.Script = lDataFormAttribute.DefaultText.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	     lDataFormAttribute.SetValue(lValue.GetValue(DataExpressionKind.Literal));
        }
        break;
       }
      }
    }
   }
   catch (Exception lException) { lTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.High, ""); }
      
   return lTaskLog;
  }
 
  
  /// <summary>
  /// Copies form values into query fields before the query runs. A field with its own Value
  /// expression gets that expression's result; a field without one gets its bound attribute's
  /// value. Fields with no bound attribute stay as they are.
  /// </summary>
  public void UpdateDataQueryFieldValues(raldelio.data.database.query.DbDataQuery aDataQuery)
  {
   if (aDataQuery == null) { return; }
   
   Hashtable lInheritedParameterTable = new Hashtable();
   lInheritedParameterTable.Add("DATABASE_KIND", mySessionManager.ApplicationManager.DataModuleDictionary.GetDatabaseKind(aDataQuery.DataModule));
     
   foreach (raldelio.data.database.DbField lDbField in aDataQuery.Fields)
   {
    DataFormAttribute lDataFormAttribute = GetAttributeWithBoundDataField(lDbField.GetName());
    if (lDataFormAttribute != null)
    {
	 if (lDbField.Value != null) 
	 { 
	  string lValue = lDbField.Value.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	  lDbField.SetLiteralValue(lValue);
	 }
	 else
	 { 
	  lDbField.SetLiteralValue(lDataFormAttribute.GetValue()); 
	 }
    }
   }
   
   // Id fields of a simple query follow the same rule, so key values can come from the form.
   if (aDataQuery is DbDataQuerySimple)
   {
    foreach (raldelio.data.database.DbField lDbIdField in ((DbDataQuerySimple)aDataQuery).IdFields)
    {
     DataFormAttribute lDataFormAttribute = GetAttributeWithBoundDataField(lDbIdField.GetName());
     if (lDataFormAttribute != null)
     {
	  if (lDbIdField.Value != null) 
	  {
	   string lValue = lDbIdField.Value.GetValue(DataExpressionKind.Literal, mySessionManager.ScriptInterpreter, lInheritedParameterTable);
	   lDbIdField.SetLiteralValue(lValue); 
	  }
	  else
	  { 
	   lDbIdField.SetLiteralValue(lDataFormAttribute.GetValue()); 
	  }
     }
    }
   }
  }

  
  /// <summary>
  /// Builds one ObjectAttribute per form attribute in list order, carrying GroupName over as
  /// GroupId.
  /// </summary>
  public ObjectDetail ToObjectDetail()
  {
   ObjectDetail lObjectDetail = new ObjectDetail();
   foreach (DataFormAttribute lDataFormAttribute in Attributes)
   {
    ObjectAttribute lObjectAttribute = new ObjectAttribute();
    lObjectAttribute.Name = lDataFormAttribute.Name;
    lObjectAttribute.ValueType = lDataFormAttribute.ValueType;
    lObjectAttribute.GroupId = lDataFormAttribute.GroupName;
    lObjectAttribute.Title = lDataFormAttribute.Title;
    lObjectAttribute.SetValue(lDataFormAttribute.GetValue());
    lObjectDetail.AddAttribute(lObjectAttribute);
   }
   return lObjectDetail;
  }
  
  
  public bool SaveAnswer(string aFilePath)
  {
   // The answer pairs the session's current visitor with this form; its Save result is returned.
   DataFormAnswer lDataFormAnswer = new DataFormAnswer(mySessionManager.CurrentVisitor, this);
   return lDataFormAnswer.Save(aFilePath);
  }
  
  
  /// <summary>
  /// Produces one line per attribute in the form "name: text: value", e.g. "age: Age: 42\n"; an
  /// empty form gives an empty string.
  /// </summary>
  public string GetText()
  {
   string lText = "";
   foreach (DataFormAttribute lDataFormAttribute in Attributes)
   {
    lText = lText + lDataFormAttribute.Name + ": " + lDataFormAttribute.Text + ": " + lDataFormAttribute.GetValue() + "\n";
   }
   return lText;
  }
 }
}
