/*
 * Update strategies, where Full is 0 and the three Incremental variants follow in order, each
 * named for one change it makes to the target.
 */
namespace raldelio.data {
    
    [System.Xml.Serialization.XmlTypeAttribute("UpdateMode", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [System.SerializableAttribute()]
    public enum UpdateMode {
        
        Full,
        
        Incremental_AddItemsMissingInTarget,
        
        Incremental_RemoveItemsMissingInSource,
        
        Incremental_UpdateCommonItems,
    }
}
