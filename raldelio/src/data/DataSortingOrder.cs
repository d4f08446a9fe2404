/*
 * Sort direction for data, with None, Ascending, Descending and Random taking values 0 to 3,
 * exposed as an XML type.
 */
namespace raldelio.data {
    [System.Xml.Serialization.XmlTypeAttribute("DataSortingOrder", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [System.SerializableAttribute()]
    public enum DataSortingOrder {
        
        None,
        
        Ascending,
        
        Descending,
        
        Random,
    }
}
