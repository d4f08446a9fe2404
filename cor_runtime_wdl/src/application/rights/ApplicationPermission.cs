using System;
using System.Xml.Serialization;

namespace cor_runtime_wdl.application.rights
{
    /// <summary>
    /// A right the application knows of, named "entityKind#rightName", with the value a visitor
    /// gets when no role says otherwise.
    /// </summary>
    [Serializable]
    [XmlType("ApplicationPermission", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class ApplicationPermission
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("defaultValue")]
        public bool DefaultValue { get; set; }
    }
}
