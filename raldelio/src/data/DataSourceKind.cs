/*
 * Kinds of data source, valued 0 to 4 in declaration order, with None and Any listed separately
 * from the concrete kinds.
 */
namespace raldelio.data {
    
    [System.Xml.Serialization.XmlTypeAttribute("DataSourceKind", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [System.SerializableAttribute()]
    public enum DataSourceKind {
        
        None,
        
        Any,
        
        Database,
        
        Repository,
        
        EmailServer,
    }
}
