/*
 * A schema subtype that XML-serializes as operationRuleSet, and for which BaseDataSchema.ModelKind
 * reports OperationRuleSet. UpdateSchema is a virtual method with an empty body that subclasses
 * override to change a DocumentSchema.
 */
using raldelio.business.entities;
using raldelio.data.@global;
using raldelio.data.objects;
using System;
using System.Xml.Serialization;

namespace raldelio.data.schema
{
    [Serializable]
    [XmlType("OperationRuleSet", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName="operationRuleSet", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlInclude(typeof(BaseDataSchema))]
    public class OperationRuleSet : BaseDataSchema
    {
        /// <summary>
        /// Chains to the BaseDataSchema constructor with no arguments, which passes
        /// BasicBusinessEntity.Custom, not OperationRuleSet as the other constructor does.
        /// </summary>
        public OperationRuleSet() { }
        
        public OperationRuleSet(String aInformationKindUniqueName)
            : base(aInformationKindUniqueName, "operationRuleSet", BasicBusinessEntity.OperationRuleSet)
        {
        }
        
        /// <summary>
        /// Update data schema with the given rules
        /// </summary>
        /// <param name="aDocumentSchema">the document schema to update</param>
        public virtual void UpdateSchema(DocumentSchema aDocumentSchema)
        {
            
        }

    }
}
