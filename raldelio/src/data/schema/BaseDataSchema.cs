using raldelio.business.entities;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.tracking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace raldelio.data.schema
{
    [Serializable]
    [XmlInclude(typeof(DocumentSchema))]
    [XmlInclude(typeof(OperationRuleSet))]
    [XmlRoot(ElementName = "baseDataSchema", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("BaseDataSchema", Namespace="http://www.w3.org/2001/dkm.xsd")]
    public class BaseDataSchema : BaseObject
    {
        [XmlIgnore]
        public BaseDataSchemaKind ModelKind
        {
            get
            {
                if (this is DocumentSchema) return BaseDataSchemaKind.DocumentSchema;
                if (this is OperationRuleSet) return BaseDataSchemaKind.OperationRuleSet;
                return BaseDataSchemaKind.None;
            }
        }

        /// <summary>
        /// the information kind unique name to be edited with this schema
        /// </summary>
        [XmlIgnore]
        public String InformationKindUniqueName
        {
            get { return this.myInformationKindUniqueName; }
        }

        public enum BaseDataSchemaKind
        {
            None, Any, DocumentSchema, OperationRuleSet, Report
        }

        public BaseDataSchema() : this("", "", BasicBusinessEntity.Custom) { }

        /// <summary>
        /// the information kind unique name to be edited with this schema
        /// </summary>
        protected string myInformationKindUniqueName = "";

        public BaseDataSchema(string aInformationKindUniqueName, string aNamePreffix, BasicBusinessEntity aBasicBusinessEntity) 
            : base(aNamePreffix, aBasicBusinessEntity)
        {
            this.myInformationKindUniqueName = aInformationKindUniqueName; 
        }
        
        public virtual TaskLog CheckValidity()
        {
            return new TaskLog();
        }


        /// <summary>
        /// Clone the instance
        /// </summary>
        /// <returns>the cloned instance</returns>
        public override BaseObject Clone()
        {
            BaseDataSchema lBaseDataSchema = new BaseDataSchema()
            {
                Description = new GlobalObjectAttribute(Description),
                Title = new GlobalObjectAttribute(Title),
                SpecificationLevels = new List<InformationSpecificationLevel>(SpecificationLevels),
                Visibility = Visibility,
                IsLocked = IsLocked,
                BasicBusinessEntity = BasicBusinessEntity,
                Name = "copy_" + Name
            };
            return lBaseDataSchema;
        }

        public virtual TaskLog Update(ObjectAttribute aObjectAttribute, string aRelativePath = "")
        {
            return new TaskLog();
        }

        /// <summary>
        /// Create aa BaseDataModel instance from the given string xml tags
        /// </summary>
        /// <param name="aXmlString" mandatory="yes">Text Xml string</param>
        /// <param name="aObjectType" mandatory="yes">Object type, </param>
        /// <returns>the deserialized instance. Returns null if an error occurs</returns>
        protected static BaseDataSchema LoadFromXmlString(String aXmlString, Type aObjectType)
        {
            BaseDataSchema lBaseDataModel = null;

            try
            {
                //1. open the xml document, make sure it's a valid xml string
                XDocument lXDocument = XDocument.Parse(aXmlString);

                //2. Create serializer
                XmlSerializer lXmlSerializer = new XmlSerializer(aObjectType);

                //3. get the resource model from string xml document
                StringReader lStringReader = new StringReader(aXmlString);
                lBaseDataModel = (BaseDataSchema)lXmlSerializer.Deserialize(XmlReader.Create(lStringReader));
            }
            catch
            {
            }


            return lBaseDataModel;
        }

        /// <summary>
        /// Repair incomplete or corrumped schema
        /// </summary>
        /// <returns>log of the repair</returns>
        public virtual TaskLog Repair()
        {
            return new TaskLog();
        }
        
        /// <summary>
        /// Get the xml string
        /// </summary>
        /// <returns>string containing xml tags</returns>
        public String ToXml()
        {
            String lXmlString = "";
            StringWriter lStringWriter = null;

            try
            {
                //1. Create XML Serializer with the specified type
                XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                lStringWriter = new StringWriter();

                //2. genereate xml string
                lXmlSerializer.Serialize(lStringWriter, this);
                lXmlString = lStringWriter.ToString();
            }
            catch { }
            finally
            {
                //3. close file stream
                if(lStringWriter != null) lStringWriter.Close();
            }

            return lXmlString;
        }
    }
}
