/*
 * Holds a data-mapping rule set, serialized as XML, that points to input schemas and one output
 * text-table schema. It keeps a mapping statement, an ObjectDetail whose attributes each carry a
 * name, a value type and an optional script. GetSelectDbDataQuery turns that statement into
 * select-query fields evaluated through a script interpreter. Repair and UpdateOutputSchema both
 * point the output reference at a given schema by id and align the statement with that schema's
 * attributes. Repair keeps the existing statement, while UpdateOutputSchema starts from a new one.
 */
using System.Collections.Generic;
using raldelio.business.entities;
using raldelio.data.database.query;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using cor_bizLibDatabase_blb.connectionKinds;
using garbeRen.classes.crossReferences;
using garbeRen.classes.crossReferences.rules;
using System.Xml.Serialization;
using raldelio.data;
using raldelio.data.database;
using raldelio.system.script;
using raldelio.system.tracking;
using System;
using System.Collections;
using System.Data;

namespace garbeRen.informationKinds.schemas
{
	[Serializable()]
	[XmlType("OperationRuleSet_DataMapping_TextTable", Namespace=("http://www.w3.org/2001/dkm.xsd"))]
	[XmlRoot(ElementName="operationRuleSet_DataMapping_TextTable", Namespace=("http://www.w3.org/2001/dkm.xsd"), IsNullable=(false))]
	public class OperationRuleSet_DataMapping_TextTable : raldelio.data.schema.OperationRuleSet
	{
    #region Properties
    [XmlElement(ElementName = "inputSchemaReference")]
    public List <InformationReference> InputSchemaReferences { get; set; }
    [XmlElement(ElementName = "outputSchemaReference")]
    public InformationReference OutputSchemaReference { get; set; }
    /// <summary>
    /// The setter accepts any value, including null. GetSelectDbDataQuery treats a null statement
    /// as select-all, while Repair and Clone expect a non-null statement.
    /// </summary>
    [XmlElement(ElementName = "mapping.statement")]
    public ObjectDetail MappingStatement { get { return this.myMappingStatement; } set { this.myMappingStatement = value; } }

    private ObjectDetail myMappingStatement = new ObjectDetail();
    #endregion
    
    #region Constructors
    public OperationRuleSet_DataMapping_TextTable() 
      : base("ecm_generic$DataMapping_TextTable") {
      this.InputSchemaReferences = new List<InformationReference>();
      this.OutputSchemaReference = new InformationReference();
    }
    #endregion
    #region Methods
    /// <summary>
    /// Builds a select query whose Top is aLineMaxNumber as passed, with a default of -1. Only
    /// MappingStatement and the interpreter arguments shape the fields.
    /// </summary>
    public DbDataQuery GetSelectDbDataQuery(DynamicDbConnectionManager aDynamicDbConnectionManager, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables, ref TaskLog aTaskLog, int aLineMaxNumber = -1)
    {
      DbDataQuery aSelectDataQuery = new DbDataQueryAdvanced() { Type = DbDataQuery.DbDataQueryType.Select, Fields = new List<DbField>(), Top = aLineMaxNumber };

      if (this.MappingStatement != null)
      {
        foreach (ObjectAttribute aMappingStatementAttribute in this.MappingStatement.Attributes)
        {
          // An attribute whose script reads %skip() after trimming and lowercasing, such as "
          // %SKIP() ", contributes no field.
          if (aMappingStatementAttribute.Script != null && aMappingStatementAttribute.Script.ToLower().Trim() == "%skip()")
            continue;
          
          DbField aDbField = new DbField(aMappingStatementAttribute.Name, aMappingStatementAttribute.ValueType);
          aDbField.Alias = aMappingStatementAttribute.Name;
          // Each remaining attribute yields a field named and aliased by the attribute. Its value
          // is the attribute's literal string as produced with the interpreter and variables.
          aDbField.Value = new DataExpression(aMappingStatementAttribute.GetStringValue(DataExpressionKind.Literal, aScriptInterpreter, someInterpretationVariables), "");
          aSelectDataQuery.Fields.Add(aDbField);
        }
      }
      else
      {
        // With no statement, the query gets a single all-columns field.
        DbField aDbField = new DbField() { IsAll = true };
        aSelectDataQuery.Fields.Add(aDbField);
      }
      
      return aSelectDataQuery;
    }
    /// <summary>
    /// Points OutputSchemaReference at aOutputSchema by id, or at an empty id when aOutputSchema is
    /// null. It then repairs the existing MappingStatement against the schema's attributes and
    /// returns the TaskLog that repair produces.
    /// </summary>
    public raldelio.system.tracking.TaskLog Repair(DocumentSchema_TextTable aOutputSchema)
    {
      if(this.OutputSchemaReference == null)
      {
        this.OutputSchemaReference = new InformationReference();
      }

      this.OutputSchemaReference.SourceKind = InformationReferenceSourceKind.ReferenceSourceId;
      this.OutputSchemaReference.ObjectId = (aOutputSchema == null)
        ? ""
        : aOutputSchema.Id;
      
      ObjectDetail aOutputSchemaDataFields = new ObjectDetail();
      // The unbraced if guards the whole foreach, so a null schema leaves the field set empty.
      if (aOutputSchema != null)
      foreach (ObjectAttribute anAttribute in aOutputSchema.Detail.Attributes)
      {
        aOutputSchemaDataFields.AddAttribute(anAttribute);
      }
      
      return this.MappingStatement.Repair(aOutputSchemaDataFields, new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.ValueContraints, ObjectAttribute.ObjectAttributeArea.Identification, ObjectAttribute.ObjectAttributeArea.Identification, ObjectAttribute.ObjectAttributeArea.Identification }, null, null);
    }
    
    public void UpdateOutputSchema(DocumentSchema_TextTable aOutputSchema)
    {
      if(this.OutputSchemaReference == null)
      {
        this.OutputSchemaReference = new raldelio.data.references.InformationReference();
      }

      this.OutputSchemaReference.SourceKind = raldelio.data.references.InformationReferenceSourceKind.ReferenceSourceId;
      this.OutputSchemaReference.ObjectId = (aOutputSchema == null)
        ? ""
        : aOutputSchema.Id;
      
      // Starts from an empty statement, unlike Repair, so the previous statement object is dropped
      // before Update aligns the new one with the output schema's fields.
      this.MappingStatement = new ObjectDetail();
      
      ObjectDetail aOutputSchemaDataFields = new ObjectDetail();
      if (aOutputSchema != null)
      foreach (ObjectAttribute anAttribute in aOutputSchema.Detail.Attributes)
      {
        aOutputSchemaDataFields.AddAttribute(anAttribute);
      }

      this.MappingStatement.Update(aOutputSchemaDataFields, null, null);
    }
    
    public void UpdateInputSchemas(List<DocumentSchema_TextTable> someInputSchemas)
    {
    }
    #endregion
 
    /// <summary>
    /// Declared with new, so it hides the inherited Clone, and a call through a base-typed
    /// reference runs the base method instead. Only Name, Description, the two references and the
    /// statement are copied. The input list is new but holds the same items, and
    /// OutputSchemaReference and Description are assigned as they are.
    /// </summary>
    public new OperationRuleSet_DataMapping_TextTable Clone()
    {
      OperationRuleSet_DataMapping_TextTable aClone = new OperationRuleSet_DataMapping_TextTable();
      aClone.Name = this.Name;
      aClone.Description = this.Description;
      aClone.InputSchemaReferences = new List<raldelio.data.references.InformationReference>(this.InputSchemaReferences);
      aClone.OutputSchemaReference = this.OutputSchemaReference;
      aClone.MappingStatement = this.myMappingStatement.Clone();
      
      return aClone;
    }

    public static raldelio.data.schema.BaseDataSchema LoadFromXmlString(string aXmlString)
    {
      return raldelio.data.schema.BaseDataSchema.LoadFromXmlString(aXmlString, typeof(OperationRuleSet_DataMapping_TextTable));
    }
  }
}
