using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using raldelio.data.objects;
using raldelio.data.@global;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.data.information;
using raldelio.data.configuration;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.system.script;
using raldelio.data.schema;
using raldelio.system.tracking;
using raldelio.data;
using cor_bizLibDatabase_blb.connectionKinds;
using garbeRen.classes.documents.handlers;
using garbeRen.informationKinds.settings;
using System.Xml.Serialization;

namespace garbeRen.informationKinds.schemas
{
    /// <summary>
    /// Document schema for tables
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "documentSchema_TextTable", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("DocumentSchema_TextTable", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class DocumentSchema_TextTable : DocumentSchema
    {
        /// <summary>
        /// An object detail
        /// </summary>
        private ObjectDetail myDetail = new ObjectDetail();

        /// <summary>
        /// Whether the not found field constraint criticity
        /// </summary>
        private ObjectAttributeValueConstraintStatement.InformationCriticity myNotFoundFieldConstraintCriticity;

        /// <summary>
        /// Whether the is case sensitive
        /// </summary>
        private bool myIsCaseSensitive = false;

        /// <summary>
        /// Gets or sets the attributes
        /// </summary>
        [XmlIgnore]
        public List<ObjectAttribute> Attributes
        {
            get { return myDetail.Attributes; }
            set { myDetail.Attributes = value; }
        }

        /// <summary>
        /// Gets or sets the detail
        /// </summary>
        [XmlElement("detail")]
        public ObjectDetail Detail
        {
            get { return myDetail; }
            set { myDetail = value; }
        }

        /// <summary>
        /// Gets or sets the not found field constraint criticity
        /// </summary>
        [XmlElement("notFoundFieldConstraintCriticity")]
        public ObjectAttributeValueConstraintStatement.InformationCriticity NotFoundFieldConstraintCriticity
        {
            get { return myNotFoundFieldConstraintCriticity; }
            set { myNotFoundFieldConstraintCriticity = value; }
        }

        /// <summary>
        /// Gets or sets the is case sensitive
        /// </summary>
        [XmlElement("isCaseSensitive")]
        public bool IsCaseSensitive
        {
            get { return myIsCaseSensitive; }
            set { myIsCaseSensitive = value; }
        }

        /// <summary>
        /// Initializes a new instance of the DocumentSchema_TextTable class
        /// </summary>
        public DocumentSchema_TextTable() : base("ecm_generic$TextTable") { }

        /// <summary>
        /// Generates the new variant name
        /// </summary>
        /// <method>
        /// <code>
        /// public string GenerateVariantName();
        /// </code>
        /// </method>
        /// <returns>The new variant name</returns>
        public string GenerateVariantName()
        {
            string lPrefix = "Variant_";
            string lPotentialName = "";

            // Probes Variant_1, Variant_2 and so on until a name is free; with Variant_1 and
            // Variant_3 taken it returns Variant_2. The name match is case-sensitive.
            for (int i = 1; HasVariantWithName(lPotentialName = lPrefix + i.ToString()); i++)
            {
            }
            return lPotentialName;
        }
        /// <summary>
        /// Question the Has Variant With Name
        /// </summary>
        /// <method>
        /// <code>
        /// public bool HasVariantWithName(string aName);
        /// </code>
        /// </method>
        /// <returns>The bool</returns>
        public bool HasVariantWithName(string aName)
        {
            bool lResult = false;
            foreach (BaseObject lVariant in Variants)
            {
                if (lVariant.Name == aName)
                {
                    lResult = true;
                    break;
                }
            }
            return lResult;
        }

        /// <summary>
        /// Gets the variant with identifier
        /// </summary>
        /// <method>
        /// <code>
        /// public BaseObject GetVariantWithId(string aId);
        /// </code>
        /// </method>
        /// <returns>The base object</returns>
        public BaseObject GetVariantWithId(string aId)
        {
            BaseObject lResult = null;
            foreach (BaseObject lVariant in Variants)
            {
                if (lVariant.Id == aId)
                {
                    lResult = lVariant;
                    break;
                }
            }
            return lResult;
        }
        /// <summary>
        /// Gets the variant with name
        /// </summary>
        /// <method>
        /// <code>
        /// public BaseObject GetVariantWithName(string aName);
        /// </code>
        /// </method>
        /// <returns>The base object</returns>
        public BaseObject GetVariantWithName(string aName)
        {
            BaseObject lResult = null;
            foreach (BaseObject lVariant in Variants)
            {
                if (lVariant.Name == aName)
                {
                    lResult = lVariant;
                    break;
                }
            }
            return lResult;
        }
        /// <summary>
        /// Gets the variant ids
        /// </summary>
        /// <method>
        /// <code>
        /// public List&lt;string&gt; GetVariantIds();
        /// </code>
        /// </method>
        /// <returns>A list of string</returns>
        public List<string> GetVariantIds()
        {
            List<string> lResult = new List<string>();
            foreach (BaseObject lVariant in Variants)
            {
                lResult.Add(lVariant.Id);
            }
            return lResult;
        }
        /// <summary>
        /// Updates the variants with common languages
        /// </summary>
        /// <method>
        /// <code>
        /// public void UpdateVariantsWithCommonLanguages();
        /// </code>
        /// </method>
        public void UpdateVariantsWithCommonLanguages()
        {
            List<BaseObject> lCommonLanguages = new List<BaseObject>{
                new BaseObject
                {
                    Name = "fre",
                    Title = new GlobalObjectAttribute
                    {
                        Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "French")
                        }
                    }
                },
                new BaseObject
                {
                    Name = "eng",
                    Title = new GlobalObjectAttribute
                    {
                        Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "English")
                        }
                    }
                },
                new BaseObject
                {
                    Name = "spa",
                    Title = new GlobalObjectAttribute
                    {
                        Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "Español")
                        }
                    }
                }
            };

            lCommonLanguages.Add(new BaseObject
            {
                Name = "deu",
                Title = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "German")
                        }
                }
            });
            lCommonLanguages.Add(new BaseObject
            {
                Name = "dut",
                Title = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "Dutch")
                        }
                }
            });
            lCommonLanguages.Add(new BaseObject
            {
                Name = "ita",
                Title = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue("*", "Italiano")
                        }
                }
            });

            // Languages are appended in list order: fre, eng, spa, deu, dut, ita.
            foreach (BaseObject lCommonLanguage in lCommonLanguages)
            {
                // Adds a language only when no variant already has that name ignoring case, so
                // existing variants keep their titles and repeated calls add nothing twice.
                if (!myVariants.Any(lVariant => lVariant.Name != null && lVariant.Name.ToLower() == lCommonLanguage.Name.ToLower()))
                {
                    myVariants.Add(lCommonLanguage);
                }
            }
        }

        /// <summary>
        /// Gets the available indexes
        /// </summary>
        /// <method>
        /// <code>
        /// public List&lt;int&gt; GetAvailableIndexes(int aStartIndex, int aEndIndex);
        /// </code>
        /// </method>
        /// <returns>A list of int</returns>
        public List<int> GetAvailableIndexes(int aStartIndex, int aEndIndex)
        {
            List<int> lResult = new List<int>();

            // Both bounds are inclusive; a start above the end yields an empty list. With fields
            // at indexes 1 and 3, the range 1 to 4 gives 2 and 4.
            for (int i = aStartIndex; i <= aEndIndex; i++)
            {
                if (GetDataFieldWithIndex(i) == null)
                {
                    lResult.Add(i);
                }
            }

            return lResult;
        }

        /// <summary>
        /// Gets the data field with name
        /// </summary>
        /// <method>
        /// <code>
        /// public ObjectAttribute GetDataFieldWithName(string aName);
        /// </code>
        /// </method>
        /// <returns>The ObjectAttribute</returns>
        public ObjectAttribute GetDataFieldWithName(string aName)
        {
            if (aName is null)
            {
                return null;
            }
            ObjectAttribute lResult = null;
            foreach (ObjectAttribute lDataField in myDetail.Attributes)
            {
                // Fields without a name are skipped rather than matched.
                if (lDataField.Name is null)
                {
                    continue;
                }
                // Names are compared ignoring case, and the first match in list order wins when
                // names differ only by case.
                if (lDataField.Name.ToUpper() == aName.ToUpper())
                {
                    lResult = lDataField;
                    break;
                }
            }
            return lResult;
        }
        /// <summary>
        /// Gets the common data field names
        /// </summary>
        /// <method>
        /// <code>
        /// public List&lt;string&gt; GetCommonDataFieldNames(DocumentSchema_TextTable aSchema);
        /// </code>
        /// </method>
        /// <returns>A list of string</returns>
        public List<string> GetCommonDataFieldNames(DocumentSchema_TextTable aSchema)
        {
            List<string> lResult = new List<string>();
            if (aSchema is null)
            {
                return lResult;
            }
            foreach (ObjectAttribute lDataField in aSchema.Detail.Attributes)
            {
                // Returns names as spelled in the other schema, which may differ in case from this
                // schema's names.
                if (GetDataFieldWithName(lDataField.Name) != null)
                {
                    lResult.Add(lDataField.Name);
                }
            }
            return lResult;
        }

        /// <summary>
        /// Gets the data field with index
        /// </summary>
        /// <method>
        /// <code>
        /// public ObjectAttribute GetDataFieldWithIndex(int aIndex);
        /// </code>
        /// </method>
        /// <returns>The object attribute</returns>
        public ObjectAttribute GetDataFieldWithIndex(int aIndex)
        {
            ObjectAttribute lResult = null;
            foreach (ObjectAttribute lDataField in myDetail.Attributes)
            {
                // Returns the first field holding that index; duplicate indexes hide later fields.
                if (lDataField.Index == aIndex)
                {
                    lResult = lDataField;
                    break;
                }
            }
            return lResult;
        }

        /// <summary>
        /// Gets the data field with label
        /// </summary>
        /// <method>
        /// <code>
        /// public ObjectAttribute GetDataFieldWithLabel(string aVariantId, string aLabel);
        /// </code>
        /// </method>
        /// <returns>The ObjectAttribute</returns>
        public ObjectAttribute GetDataFieldWithLabel(string aVariantId, string aLabel)
        {
            if (aVariantId is null || aLabel is null)
            {
                return null;
            }
            ObjectAttribute lResult = null;
            // Variants are keyed by name, which titles use as their label keys.
            BaseObject lVariant = GetVariantWithName(aVariantId);
            // An unknown variant yields null even when a field carries the label.
            if (lVariant != null)
            {
                foreach (ObjectAttribute dataField in myDetail.Attributes)
                {
                    if (dataField.Title is null)
                    {
                        continue;
                    }
                    // Compares the label for the given variant ignoring case; the first matching
                    // field wins.
                    if (dataField.Title.GetLabel(aVariantId).ToUpper() == aLabel.ToUpper())
                    {
                        lResult = dataField;
                        break;
                    }
                }
            }
            return lResult;
        }

        /// <summary>
        /// Gets the constraint detail
        /// </summary>
        /// <method>
        /// <code>
        /// public ObjectDetail GetConstraintDetail();
        /// </code>
        /// </method>
        /// <returns>The detail</returns>
        public ObjectDetail GetConstraintDetail()
        {
            ObjectDetail lResult = new ObjectDetail();
            foreach (ObjectAttribute lDataField in Attributes)
            {
                // Constraint attributes from all fields are merged into one detail in field order.
                foreach (ObjectAttribute lAttribute in lDataField.ValueConstraintStatement.Attributes)
                {
                    lResult.AddAttribute(lAttribute);
                }
            }
            return lResult;
        }

        /// <summary>
        /// Gets the select db data query
        /// </summary>
        /// <method>
        /// <code>
        /// public DbDataQuery GetSelectDbDataQuery(DynamicDbConnectionManager aDynamicDbConnectionManager, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables, ref TaskLog aTaskLog, int aLineMaxNumber = -1);
        /// </code>
        /// </method>
        /// <returns>The db data query</returns>
        public DbDataQuery GetSelectDbDataQuery(DynamicDbConnectionManager aDynamicDbConnectionManager, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables, ref TaskLog aTaskLog, int aLineMaxNumber = -1)
        {
            DbDataQuery lResult = null;

            
            DbDataQuerySimple lSelectQuery = new DbDataQuerySimple();
            lSelectQuery.Type = DbDataQuery.DbDataQueryType.Select;
            lSelectQuery.Fields = new List<DbField>();
            // A Top of -1 is the default passed through when no line limit is given.
            lSelectQuery.Top = aLineMaxNumber;
            lResult = lSelectQuery;


            foreach (ObjectAttribute lDataField in Detail.Attributes)
            {
                // Each field is selected by name and aliased to the same name, in field order.
                var lTextDbField = new DbField(lDataField.Name, lDataField.ValueType);
                lTextDbField.Alias = lDataField.Name;
                lResult.Fields.Add(lTextDbField);
            }

            return lResult;
        }

        /// <summary>
        /// Gets the check db data queries
        /// </summary>
        /// <method>
        /// <code>
        /// public List&lt;DbDataQuery&gt; GetCheckDbDataQueries(DynamicDbConnectionManager aDynamicDbConnectionManager, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables, ref TaskLog aTaskLog, int aLineMaxNumber);
        /// </code>
        /// </method>
        /// <returns>A list of db data query</returns>
        public List<DbDataQuery> GetCheckDbDataQueries(DynamicDbConnectionManager aDynamicDbConnectionManager, ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables, ref TaskLog aTaskLog, int aLineMaxNumber)
        {
            List<DbDataQuery> lResult = new List<DbDataQuery>();
            
            foreach (ObjectAttribute lDataField in myDetail.Attributes)
            {
                // Doubling a closing bracket keeps the label inside the bracketed identifier when
                // it contains "]".
                string lEscapedLabel = (lDataField.Title.GetLabel() ?? "").Replace("]", "]]");
                DbDataQuerySimple lQuery = new DbDataQuerySimple();
                lQuery.Fields = new List<DbField>();
                lQuery.Fields.Add(new DbField
                {
                    Name = lDataField.Title.GetLabel()
                });
                lQuery.Fields.Add(new DbField
                {
                    Alias = "#ROWINDEX",
                    Value = new DataExpression() { Literal = "CASE WHEN ISNUMERIC([" + lEscapedLabel + "]) THEN 1 ELSE 0 END AS [" + lEscapedLabel + "]" },
                    ValueType = DbField.DbFieldValueTypeKind.Integer
                });
                lResult.Add(lQuery);
            }

            return lResult;
        }

        /// <summary>
        /// Imports
        /// </summary>
        /// <method>
        /// <code>
        /// public TaskLog Import(object aObject);
        /// </code>
        /// </method>
        /// <returns>The task log</returns>
        public TaskLog Import(object aObject)
        {
            TaskLog lResult = new TaskLog();

            switch (aObject)
            {
                case DocumentSchema_TextTable lDocumentSchema_TextTable:
                    DocumentSchema_TextTable lImportedSchema = lDocumentSchema_TextTable as DocumentSchema_TextTable;
                    if (lImportedSchema != null)
                    {
                        // Assigns references, not copies, so this schema then shares its lists
                        // with the imported one.
                        Attributes = lImportedSchema.Attributes;
                        CreationDate = lImportedSchema.CreationDate;
                        Description = lImportedSchema.Description;
                        // Detail is assigned after Attributes, so the imported Detail object
                        // replaces the one whose Attributes were just set.
                        Detail = lImportedSchema.Detail;
                        IsCaseSensitive = lImportedSchema.IsCaseSensitive;
                        LastModificationDate = lImportedSchema.LastModificationDate;
                        Name = lImportedSchema.Name;
                        NotFoundFieldConstraintCriticity = lImportedSchema.NotFoundFieldConstraintCriticity;
                        Title = lImportedSchema.Title;
                        Variants = lImportedSchema.Variants;
                        // Repair runs after the variants are taken over so the default variant
                        // exists and field labels are pruned to the imported variants.
                        Repair();
                    }
                    break;
            }

            return lResult;
        }

        /// <summary>
        /// Updates the given a object attribute
        /// </summary>
        /// <method>
        /// <code>
        /// public override TaskLog Update(ObjectAttribute aObjectAttribute, string aRelativePath = "");
        /// </code>
        /// </method>
        /// <returns>The task log</returns>
        public override TaskLog Update(ObjectAttribute aObjectAttribute, string aRelativePath = "")
        {
            TaskLog lResult = new TaskLog();
            raldelio.data.repository.RepositoryFile lTextTableFile = null;

            switch (aObjectAttribute)
            {
                case null:
                    break;
                default:
                    // The attribute value is expected to be a RepositoryFile; another type fails
                    // the cast.
                    lTextTableFile = (RepositoryFile)aObjectAttribute.GetValue(default(DataExpressionKind), null, null);
                    if (lTextTableFile != null)
                    {
                        lTextTableFile.Configuration = aObjectAttribute.Configuration;
                        // Relative path and configuration are set before checking, so the check
                        // and field reading use them.
                        lTextTableFile.RelativePath = aRelativePath;
                    }
                    break;
            }

            if (lTextTableFile is null)
            {
                lResult.AddTaskError("File missing.", TaskResult.TaskResultCriticality.VeryHigh, "", "");
                // Returns before the field list is touched, so a missing file leaves the existing
                // fields untouched.
                return lResult;
            }

            lResult.AddTaskResults(lTextTableFile.Check(true, true));

            // Called only for the effect on the task log; its result is not kept.
            TableDocumentHandler_Excel.GetSheetNames(lTextTableFile, ref lResult);

            List<string> lFieldNames = TableDocumentHandler.GetFieldNames(lTextTableFile, ref lResult);

            if (Detail is null)
            {
                Detail = new ObjectDetail();
            }
            // Replaces the field list rather than merging, so titles, descriptions and constraints
            // set on earlier fields are lost on every update.
            myDetail.Attributes = new List<ObjectAttribute>();
            if (lFieldNames != null)
            {
                // Header fields are numbered from 1 in file order; for headers A, B, C the indexes
                // are 1, 2, 3.
                int lIndex = 1;
                foreach (string lFieldName in lFieldNames)
                {
                    ObjectAttribute lDataField = new ObjectAttribute(lFieldName, ObjectAttributeValueType.Text);
                    lDataField.Index = lIndex;
                    myDetail.Attributes.Add(lDataField);
                    lIndex += 1;
                }
            }
            // Renumbers from 1 over the whole list, so Index always equals the one-based position
            // after an update.
            UpdateFieldIndexes();

            return lResult;
        }

        /// <summary>
        /// Detect settings
        /// </summary>
        /// <method>
        /// <code>
        /// public override InformationCarrier DetectSettings(InformationCarrier aInformationCarrier, ref TaskLog aTaskLog);
        /// </code>
        /// </method>
        /// <returns>The information carrier</returns>
        public override InformationCarrier DetectSettings(InformationCarrier aInformationCarrier, ref TaskLog aTaskLog)
        {
            // Casts before the switch, so a carrier that is not a RepositoryFile throws here
            // rather than reaching the null case; only a null Clone result takes that branch.
            InformationCarrier lResult = ((RepositoryFile)aInformationCarrier).Clone() as RepositoryFile;

            switch (lResult as RepositoryFile)
            {
                case null:
                    break;
                default:
                    RepositoryFile lSettingsFile = lResult as RepositoryFile;
                    if (lSettingsFile.Configuration is null)
                    {
                        lSettingsFile.Configuration = new InformationConfigurationStatement();
                    }
                    lSettingsFile.Configuration.SettingsDefinitionReference = new InformationReference();
                    lSettingsFile.Configuration.InformationKindUniqueName = "ecm_generic$TextTable";

                    // For a file that does not exist, the configuration keeps an empty settings
                    // reference and no format name.
                    if (lSettingsFile.IsExisting())
                    {
                        string lFileExtension = "";
                        if (lSettingsFile.Path != null)
                        {
                            // Lower-casing lets .XLSX and .xlsx both choose the Excel settings.
                            lFileExtension = System.IO.Path.GetExtension(lSettingsFile.GetPath()).ToLower();
                        }

                        switch (lFileExtension)
                        {
                            case ".xlsx":
                            case ".xls":
                                lSettingsFile.Configuration.InformationFormatUniqueName = "ecm_generic$TextTable$File_Excel";
                                lSettingsFile.Configuration.SettingsDefinitionReference.Object = new FormatSettings_File_Excel();
                                break;

                            // Any extension other than .xlsx or .xls, including none, is treated
                            // as delimited text.
                            default:
                                lSettingsFile.Configuration.InformationFormatUniqueName = "ecm_generic$TextTable$File_PlainTextDelimited";
                                lSettingsFile.Configuration.SettingsDefinitionReference.Object = new FormatSettings_File_PlainTextDelimited();
                                break;
                        }
                        // The placeholder settings set above only pick the detector; each is
                        // replaced by what detection returns.
                        if (lSettingsFile.Configuration.SettingsDefinitionReference.Object is FormatSettings_File_Excel)
                        {
                            FormatSettings_File_Excel lFormatSettings_File_Excel = TableDocumentHandler_Excel.DetectSettingsDefinition(lSettingsFile, ref aTaskLog);
                            lSettingsFile.Configuration.SettingsDefinitionReference.Object = lFormatSettings_File_Excel;
                        }
                        else if (lSettingsFile.Configuration.SettingsDefinitionReference.Object is FormatSettings_File_PlainTextDelimited lFormatSettings_File_PlainTextDelimited)
                        {
                            lFormatSettings_File_PlainTextDelimited = TableDocumentHandler_PlainTextDelimited.DetectSettingsDefinition(lSettingsFile, ref aTaskLog);
                            lSettingsFile.Configuration.SettingsDefinitionReference.Object = lFormatSettings_File_PlainTextDelimited;
                        }
                    }
                    break;
            }

            return lResult;
        }
        /// <summary>
        /// Updates the variant identifier
        /// </summary>
        /// <method>
        /// <code>
        /// public void UpdateVariantId(string aOldId, string aNewId);
        /// </code>
        /// </method>
        public void UpdateVariantId(string aOldId, string aNewId)
        {
            // Looks up by name; the parameter called an id here is the variant name, which titles
            // and descriptions use as their keys.
            BaseObject lVariant = GetVariantWithName(aOldId);

            switch (lVariant)
            {
                case null:
                    // An unknown name changes nothing, field keys included.
                    return;
                default:
                    lVariant.Name = aNewId;
                    break;
            }

            foreach (ObjectAttribute dataField in Detail.Attributes)
            {
                if (dataField.Title != null)
                {
                    // Re-keys labels so fields stay bound to the renamed variant.
                    dataField.Title.UpdateKey(aOldId, aNewId);
                }
                if (dataField.Description != null)
                {
                    dataField.Description.UpdateKey(aOldId, aNewId);
                }
            }
        }

        /// <summary>
        /// Updates the field indexes
        /// </summary>
        /// <method>
        /// <code>
        /// public void UpdateFieldIndexes();
        /// </code>
        /// </method>
        public void UpdateFieldIndexes()
        {
            int lIndex = 1;
            foreach (ObjectAttribute dataField in Detail.Attributes)
            {
                dataField.Index = lIndex++;
            }
        }

        /// <summary>
        /// Checks
        /// </summary>
        /// <method>
        /// <code>
        /// public override TaskLog Check();
        /// </code>
        /// </method>
        /// <returns>The task log</returns>
        public override TaskLog Check()
        {
            TaskLog lResult = new TaskLog();

            return lResult;
        }

        /// <summary>
        /// Clones
        /// </summary>
        /// <method>
        /// <code>
        /// public override BaseObject Clone();
        /// </code>
        /// </method>
        /// <returns>The base object</returns>
        public override BaseObject Clone()
        {
            DocumentSchema_TextTable lResult = new DocumentSchema_TextTable()
            {
                Name = this.Name
            };
            // A null Description makes Clone throw.
            lResult.Description = this.Description.Clone();
            lResult.Detail = myDetail.Clone();
            // Copies the list but shares the variant objects with the original; only Name,
            // Description, Detail and Variants are carried over.
            lResult.Variants = new List<BaseObject>(this.Variants);

            return lResult;
        }
        /// <summary>
        /// Loads the from xml string using the specified a xml string
        /// </summary>
        /// <method>
        /// <code>
        /// public static BaseDataSchema LoadFromXmlString(string aXmlString);
        /// </code>
        /// </method>
        /// <returns>The base data schema</returns>
        public static new BaseDataSchema LoadFromXmlString(string aXmlString)
        {
            return BaseDataSchema.LoadFromXmlString(aXmlString, typeof(DocumentSchema_TextTable));
        }

        /// <summary>
        /// Repairs this instance
        /// </summary>
        /// <method>
        /// <code>
        /// public override TaskLog Repair();
        /// </code>
        /// </method>
        /// <returns>The task log</returns>
        public override TaskLog Repair()
        {
            TaskLog lResult = new TaskLog();

            if (myVariants is null)
            {
                myVariants = new List<BaseObject>();
            }
            // The "*" variant is the fallback key; it is added only when missing, so repeated
            // repairs add one at most.
            if (!myVariants.Any(lVariant => lVariant.Name == "*"))
            {
                myVariants.Add(new BaseObject
                {
                    Name = "*",
                    Title = new GlobalObjectAttribute
                    {
                        Values = new List<GlobalObjectAttributeValue>{
                            new GlobalObjectAttributeValue
                            {
                                Key = "*",
                                Label = "Default"
                            }
                        }
                    }
                });
            }
            // Cleaning variants attributes
            foreach (ObjectAttribute lObject in myDetail.Attributes)
            {
                // Drops every title value whose key matches no variant name, compared
                // case-insensitively; runs after the default variant is ensured so values keyed
                // "*" survive.
                lObject.Title.Values.RemoveAll(lValue => !myVariants.Any(lVariant => lVariant.Name != null && lValue.Key != null && lVariant.Name.ToLower() == lValue.Key.ToLower()));
                lObject.Description.Values.RemoveAll(lValue => !myVariants.Any(lVariant => lVariant.Name != null && lValue.Key != null && lVariant.Name.ToLower() == lValue.Key.ToLower()));
            }

            return lResult;
        }
    }
}
