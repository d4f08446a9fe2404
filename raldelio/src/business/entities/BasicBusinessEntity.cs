/*
 * Defines 36 kinds of business entity, from None to DocumentFormatSettings, serializable and
 * mapped to an XML type in the attribute's namespace. The members take implicit values from 0 in
 * declaration order.
 */
namespace raldelio.business.entities {
    
    [System.Xml.Serialization.XmlTypeAttribute("BasicBusinessEntity", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [System.SerializableAttribute()]
    public enum BasicBusinessEntity {
        
        /// <summary>
        /// XmlSerializer writes members by name, but anything storing them as integers depends on
        /// this order, so inserting a member shifts every later value.
        /// </summary>
        None,
        
        Custom,
        
        BpmProject,
        
        DocumentLibrary,
        
        Document,
        
        DocumentFolder,
        
        ConnectionConfiguration,
        
        Task,
        
        BusinessRole,
        
        MetaSchema,
        
        MetaObjectGroup,
        
        MetaObject,
        
        DataSchema,
        
        OperationRuleSet,
        
        MasterData,
        
        DocumentSchema,
        
        OrganizationRule,
        
        Action,
        
        ActionProfile,
        
        OptionProfile,
        
        BusinessEntity,
        
        Spreadsheet,
        
        Picture,
        
        Video,
        
        Message,
        
        News,
        
        RssNews,
        
        Resource,
        
        SocialNetwork,
        
        SubmissionForm,
        
        DataForm,
        
        Visitor,
        
        VisitorSelection,
        
        BusinessObject,
        
        SystemData,
        
        /// <summary>
        /// As the last member, DocumentFormatSettings can be followed by new members without
        /// renumbering earlier ones.
        /// </summary>
        DocumentFormatSettings,
    }
}
