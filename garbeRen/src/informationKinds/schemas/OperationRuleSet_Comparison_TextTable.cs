/*
 * Holds the settings for comparing a source text table with a destination text table, all
 * serialized as XML. The settings are schema references, the columns shown for each side, weighted
 * similarity rules, a comparison level and three numeric thresholds. Clone builds a copy with new
 * column-reference and rule objects. UpdateSchema handles one edited schema, matched by id, while
 * UpdateSchemas takes the source and destination schemas together. Both drop rules and shown
 * columns whose column names no longer exist, and UpdateSchemas also fills empty lists with
 * defaults and reports whether it changed the rules or added defaults.
 */
using System.Collections.Generic;
using System.Linq;
using raldelio.business.entities;
using raldelio.data.database.query;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.data.schema;
using cor_bizLibDatabase_blb.connectionKinds;
using garbeRen.classes.crossReferences;
using garbeRen.classes.crossReferences.algorithms;
using garbeRen.classes.crossReferences.rules;
using System.Xml.Serialization;
using raldelio.data;
using raldelio.data.database;
using raldelio.system.script;
using raldelio.system.tracking;
using System;

namespace garbeRen.informationKinds.schemas {
  [Serializable()]
  [XmlType("OperationRuleSet_Comparison_TextTable", Namespace=("http://www.w3.org/2001/dkm.xsd"))]
  [XmlRoot(ElementName="operationRuleSet_Comparison_TextTable", Namespace=("http://www.w3.org/2001/dkm.xsd"), IsNullable=(false))]
  
  public class OperationRuleSet_Comparison_TextTable : OperationRuleSet {
    
    [XmlElement("sourceSchemaReference")]
    public InformationReference SourceSchemaReference { get; set; }      
    [XmlElement("destinationSchemaReference")]
    public InformationReference DestinationSchemaReference { get; set; }      
    [XmlArray("sourceShowedFields")]
    [XmlArrayItem("sourceShowedField")]
    public List<TableColumnReference> SourceShowedFields { get; set; }      
    [XmlArray("destinationShowedFields")]
    [XmlArrayItem("destinationShowedField")]
    public List<TableColumnReference> DestinationShowedFields { get; set; }      
    [XmlArray("similarityRules")]
    [XmlArrayItem("similarityRule")]
    public List<CrossReferenceSimilarityRule> SimilarityRules { get; set; }      
    [XmlElement("comparisonLevel")]
    public int ComparisonLevel { get; set; }      
    [XmlElement("foundItemThreshold")]
    public float FoundItemThreshold { get; set; }      
    [XmlElement("toBeDefinedItemThreshold")]
    public float ToBeDefinedItemThreshold { get; set; }      
    [XmlElement("bestFoundItemRatio")]
    public float BestFoundItemRatio { get; set; }
    
    #region Constructor
    /// <summary>
    /// Every list starts empty and both references start as new objects, so Clone and the loops
    /// below can read them directly. ComparisonLevel 1 maps to the Medium title in
    /// GetComparisonLevelTitle.
    /// </summary>
    public OperationRuleSet_Comparison_TextTable() 
      : base("ecm_generic$ComparisonRule_TextTable") {
      this.SourceSchemaReference = new InformationReference();
      this.DestinationSchemaReference = new InformationReference();
      this.SourceShowedFields = new List<TableColumnReference>();
      this.DestinationShowedFields = new List<TableColumnReference>();
      this.SimilarityRules = new List<CrossReferenceSimilarityRule>();	    
      this.ToBeDefinedItemThreshold = 0.50f;
      this.FoundItemThreshold = 0.90f;
      this.BestFoundItemRatio = 1.75f;
      this.ComparisonLevel = 1;
    }
    #endregion
    
    #region General
    /// <summary>
    /// Builds a copy whose shown fields and rules are new TableColumnReference and
    /// CrossReferenceSimilarityRule objects, rebuilt from ColumnIndex, ColumnName, Algorithm and
    /// Weight. Editing the clone's rules or shown fields therefore does not touch this instance's
    /// objects.
    /// </summary>
    public override BaseObject Clone()
    {
      OperationRuleSet_Comparison_TextTable aClone = new OperationRuleSet_Comparison_TextTable();
      aClone.Name = this.Name;
      aClone.Description = this.Description.Clone();
      aClone.BasicBusinessEntity = this.BasicBusinessEntity;
      aClone.BestFoundItemRatio = this.BestFoundItemRatio;
      aClone.ComparisonLevel = this.ComparisonLevel;
      aClone.DestinationSchemaReference = this.DestinationSchemaReference.Clone(); 
      aClone.FoundItemThreshold = this.FoundItemThreshold;
      aClone.SourceSchemaReference = this.SourceSchemaReference.Clone();
      // A new list holding the same InformationSpecificationLevel items, so adding or removing
      // levels on the clone leaves this list unchanged.
      aClone.SpecificationLevels = new List<InformationSpecificationLevel>(this.SpecificationLevels);
      aClone.Title = this.Title.Clone();
      aClone.ToBeDefinedItemThreshold = this.ToBeDefinedItemThreshold;
      aClone.Visibility = this.Visibility;      
      
      foreach (TableColumnReference aTableColumnReference in this.DestinationShowedFields)
      {
        aClone.DestinationShowedFields.Add(new TableColumnReference() { ColumnIndex = aTableColumnReference.ColumnIndex, ColumnName = aTableColumnReference.ColumnName });
      }
      
      foreach (CrossReferenceSimilarityRule aCrossReferenceSimilarityRule in this.SimilarityRules)
      {
        // Both SourceTableColumnReference and DestinationTableColumnReference are read without a
        // null check, so every rule must have both set before cloning.
        aClone.SimilarityRules.Add(new CrossReferenceSimilarityRule() { Algorithm = aCrossReferenceSimilarityRule.Algorithm, DestinationTableColumnReference = new TableColumnReference() { ColumnIndex=aCrossReferenceSimilarityRule.DestinationTableColumnReference.ColumnIndex, ColumnName=aCrossReferenceSimilarityRule.DestinationTableColumnReference.ColumnName}, SourceTableColumnReference = new TableColumnReference() { ColumnIndex=aCrossReferenceSimilarityRule.SourceTableColumnReference.ColumnIndex, ColumnName=aCrossReferenceSimilarityRule.SourceTableColumnReference.ColumnName },Weight=aCrossReferenceSimilarityRule.Weight});
      }
      
      foreach (TableColumnReference aTableColumnReference in this.SourceShowedFields)
      {
        aClone.SourceShowedFields.Add(new TableColumnReference() { ColumnIndex = aTableColumnReference.ColumnIndex, ColumnName = aTableColumnReference.ColumnName });
      }
      
      return aClone;
    }
    #endregion
    
    #region Rules
    /// <summary>
    /// Sums the weights as floats, so weights 1.5 and 2.7 give 4.2.
    /// </summary>
    public float GetGlobalSimilarityRuleWeight()
    {
      // An empty rule list gives 0.
      return this.SimilarityRules.Sum(x=>x.Weight);
    }
    
    /// <summary>
    /// Maps ComparisonLevel to a new English-only title on each call: 0 gives Fast, 1 gives Medium
    /// and 2 gives Optimal. Any other level leaves the result null, so callers must handle null.
    /// </summary>
    public GlobalObjectAttribute GetComparisonLevelTitle()
    {
      GlobalObjectAttribute aComparisonLevelTitle = null;
      
      switch(this.ComparisonLevel)
      {
        case 0:
          aComparisonLevelTitle = new GlobalObjectAttribute() { Values = new List <GlobalObjectAttributeValue>() { new GlobalObjectAttributeValue("en", "Fast: Do not consider spaces and punctuation characters.") } };
          break;
        
        case 1:
          aComparisonLevelTitle = new GlobalObjectAttribute() { Values = new List <GlobalObjectAttributeValue>() { new GlobalObjectAttributeValue("en", "Medium: Deal with spaces.") } };
          break;
        
        case 2:
          aComparisonLevelTitle = new GlobalObjectAttribute() { Values = new List <GlobalObjectAttributeValue>() { new GlobalObjectAttributeValue("en", "Optimal: Deal with spaces and punctuation characters.") } };
          break;        
      }
      
      return aComparisonLevelTitle;
    }
    #endregion
	
    #region Schema
    /// <summary>
    /// Treats aSchema as the source and/or destination only when the matching reference is
    /// id-based, its ObjectId equals aSchema.Id, and aSchema is a DocumentSchema_TextTable, since
    /// the as casts yield null otherwise. Rules and shown fields that name columns absent from that
    /// schema are then removed.
    /// </summary>
    public override void UpdateSchema(DocumentSchema aSchema)
    {
      DocumentSchema_TextTable aSourceSchema = null;
      DocumentSchema_TextTable aDestinationSchema = null;
      
      if (this.SourceSchemaReference != null && this.SourceSchemaReference.SourceKind == InformationReferenceSourceKind.ReferenceSourceId && this.SourceSchemaReference.ObjectId == aSchema.Id)
      {
        aSourceSchema = aSchema as DocumentSchema_TextTable;
      }
      
      if (this.DestinationSchemaReference != null && this.DestinationSchemaReference.SourceKind == InformationReferenceSourceKind.ReferenceSourceId && this.DestinationSchemaReference.ObjectId == aSchema.Id)
      {
        aDestinationSchema = aSchema as DocumentSchema_TextTable;
      }
      
      // Returns early when aSchema matches neither reference or is not a text table, so nothing is
      // pruned.
      if (aSourceSchema == null & aDestinationSchema == null)
      {
        return;
      }
      
      // RemoveAt followed by i-- keeps the next rule from being skipped. With rules A, B, C and B
      // missing, B is removed at i=1 and i drops to 0. The loop then raises i to 1 and checks C,
      // which has moved into index 1.
      for (int i = 0; i < this.SimilarityRules.Count; i++)
      {
        CrossReferenceSimilarityRule aCrossReferenceSimilarityRule = this.SimilarityRules[i];
        ObjectAttribute aDataField = null;
        
        // When aSchema is both source and destination, only the rules' source columns are checked
        // because of the else-if below. Shown fields are still pruned on both sides.
        if (aSourceSchema != null)
        {
          if (aCrossReferenceSimilarityRule.SourceTableColumnReference != null)
          {
            aDataField = aSourceSchema.GetDataFieldWithName(aCrossReferenceSimilarityRule.SourceTableColumnReference.ColumnName);
          }
          
          // A rule with no source column reference also lands here, because aDataField stays null,
          // and it is removed.
          if (aDataField == null)
          {
            this.SimilarityRules.RemoveAt(i);
            i--;
          }
        }
        else if (aDestinationSchema != null)
        {
          if (aCrossReferenceSimilarityRule.DestinationTableColumnReference != null)
          {
            aDataField = aDestinationSchema.GetDataFieldWithName(aCrossReferenceSimilarityRule.DestinationTableColumnReference.ColumnName);
          }
          
          if (aDataField == null)
          {
            this.SimilarityRules.RemoveAt(i);
            i--;
          }          
        }
      }
      
      if (aSourceSchema != null)
      {
        for (int i = 0; i < this.SourceShowedFields.Count; i++)
        {
          TableColumnReference aShowedField = this.SourceShowedFields[i];
          ObjectAttribute aDataField = aSourceSchema.GetDataFieldWithName(aShowedField.ColumnName);
          
          if (aDataField == null)
          {
            this.SourceShowedFields.RemoveAt(i);
            i--;
          }
        }
      }
      
      if (aDestinationSchema != null)
      {
        for (int i = 0; i < this.DestinationShowedFields.Count; i++)
        {
          TableColumnReference aShowedField = this.DestinationShowedFields[i];
          ObjectAttribute aDataField = aDestinationSchema.GetDataFieldWithName(aShowedField.ColumnName);
          
          if (aDataField == null)
          {
            this.DestinationShowedFields.RemoveAt(i);
            i--;
          }
        }
      }
    }
    
    /// <summary>
    /// Reconciles the rules and shown fields with a source and destination schema pair. It returns
    /// true when rules were added or removed or default shown fields were added; pruning shown
    /// fields alone does not set the result.
    /// </summary>
    public bool UpdateSchemas(BaseDataSchema aGenericSourceSchema, BaseDataSchema aGenericDestinationSchema)
    {     
      bool isUpdated = false;
      
      // The non-short-circuit | evaluates both type tests. If either schema is not a text table,
      // all rules are cleared and the shown fields of each non-text-table side are cleared. False
      // is returned on this path even though lists were reset.
      if (!(aGenericSourceSchema is DocumentSchema_TextTable) | !(aGenericDestinationSchema is DocumentSchema_TextTable))
      {
        this.SimilarityRules = new List<CrossReferenceSimilarityRule>();
        
        if (!(aGenericSourceSchema is DocumentSchema_TextTable))
        {
          this.SourceShowedFields = new List<TableColumnReference>();
        }
        
        if (!(aGenericDestinationSchema is DocumentSchema_TextTable))
        {
          this.DestinationShowedFields = new List<TableColumnReference>();
        }
        
        return isUpdated;
      }
      
      DocumentSchema_TextTable aSourceSchema = aGenericSourceSchema as DocumentSchema_TextTable;
      DocumentSchema_TextTable aDestinationSchema = aGenericDestinationSchema as DocumentSchema_TextTable;
      
      if (this.SimilarityRules.Count == 0)
      {
        // With no rules yet, a default rule is seeded from the column names the two schemas share.
        List<string> previousSchemaDataFieldNames = aSourceSchema.GetCommonDataFieldNames(aDestinationSchema);

        foreach (string anItem in previousSchemaDataFieldNames)
        {
          // Names equal to code or id in any letter case, such as Code or ID, are passed over. Any
          // other shared name gets a Levenshtein rule with weight 1 on the same column on both
          // sides.
          if (anItem.ToLower() != "code" && anItem.ToLower() != "id")
          {
            this.SimilarityRules.Add(new CrossReferenceSimilarityRule() { Algorithm = CrossReferenceAlgorithm.Levenshtein, SourceTableColumnReference = new TableColumnReference(anItem), DestinationTableColumnReference = new TableColumnReference(anItem), Weight = 1 });
            isUpdated = true;
          }

          // The count check runs after every name, so the loop ends as soon as one rule exists. At
          // most one default rule is created, from the first shared name that is neither code nor
          // id.
          if (this.SimilarityRules.Count == 1)
          {
            break;
          }
        }
      }
      else
      {
        // Removes each rule whose source column is unset or missing, or whose destination column
        // name is set but missing, using the same RemoveAt and i-- step as UpdateSchema.
        for (int i = 0; i < this.SimilarityRules.Count; i++)
        {
          CrossReferenceSimilarityRule aCrossReferenceSimilarityRule = this.SimilarityRules[i];
          ObjectAttribute aColumn = null;
          
          if (aCrossReferenceSimilarityRule.SourceTableColumnReference != null)
          {
            aColumn = aSourceSchema.GetDataFieldWithName(aCrossReferenceSimilarityRule.SourceTableColumnReference.ColumnName);
          }
          
          if (aColumn == null)
          {
            this.SimilarityRules.RemoveAt(i);
            i--;
            isUpdated = true;
          }
          else
          {
            // If the destination reference is null, aColumn still holds the source field found
            // above, so the rule is kept.
            if (aCrossReferenceSimilarityRule.DestinationTableColumnReference != null)
            {
              aColumn = aDestinationSchema.GetDataFieldWithName(aCrossReferenceSimilarityRule.DestinationTableColumnReference.ColumnName);
            }
            
            if (aColumn == null)
            {
              this.SimilarityRules.RemoveAt(i);
              i--;
              isUpdated = true;
            }
          }
        }
      }
      
      // Shown fields whose column has vanished are removed here, and these removals do not set
      // isUpdated.
      for (int i = 0; i < this.SourceShowedFields.Count; i++)
      {
        TableColumnReference aShowedField = this.SourceShowedFields[i];
        ObjectAttribute aDataField = aSourceSchema.GetDataFieldWithName(aShowedField.ColumnName);

        if (aDataField == null)
        {
          this.SourceShowedFields.RemoveAt(i);
          i--;
        }
      }
      
      for (int i = 0; i < this.DestinationShowedFields.Count; i++)
      {
        TableColumnReference aShowedField = this.DestinationShowedFields[i];
        ObjectAttribute aDataField = aDestinationSchema.GetDataFieldWithName(aShowedField.ColumnName);
          
        if (aDataField == null)
        {
          this.DestinationShowedFields.RemoveAt(i);
          i--;
        }
      }
      
      // A list that is empty, whether from the start or after pruning, is refilled by name with
      // the first four schema attributes at most. For example, a schema of 6 columns gives its
      // first 4 and one of 2 gives both. ColumnIndex is not set.
      if (this.SourceShowedFields.Count == 0 && aSourceSchema != null)
      {
        for (int i = 0; i < Math.Min(aSourceSchema.Detail.Attributes.Count, 4); i++)
        {
          this.SourceShowedFields.Add(new TableColumnReference() { ColumnName = aSourceSchema.Detail.Attributes[i].Name });
          isUpdated = true;
        }
      }

      if (this.DestinationShowedFields.Count == 0 && aDestinationSchema != null)
      {
        for (int i = 0; i < Math.Min(aDestinationSchema.Detail.Attributes.Count, 4); i++)
        {
          this.DestinationShowedFields.Add(new TableColumnReference() { ColumnName = aDestinationSchema.Detail.Attributes[i].Name });
          isUpdated = true;
        }
      }
      
      return isUpdated;
    }
    #endregion
  }
}
