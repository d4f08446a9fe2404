using System;
using System.Xml.Serialization;

namespace raldelio.data.references
{
    /// <summary>
    /// Path reference from cor platform
    /// </summary>
    [Serializable]
    [XmlType("PathReference", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot("PathReference", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class PathReference : MarshalByRefObject
    {
        /// <summary>
        /// Reference value
        /// </summary>
        [XmlElement("value")]
        public String Value { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public PathReference()
        { }

        /// <summary>
        /// Full constructor
        /// <param name="aValue">Reference value</param>
        /// </summary>
        public PathReference(String aValue)
        {
            this.Value = aValue;
        }

        /// <summary>
        /// Returning null gives a remoting lease with no expiry, so the remote object is never
        /// collected while proxies hold it.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
    }
}
