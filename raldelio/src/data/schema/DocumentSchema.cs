using raldelio.business.entities;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.tracking;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace raldelio.data.schema
{
    [Serializable]
    [XmlType("DocumentSchema", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName="documentSchema", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlInclude(typeof(BaseDataSchema))]
    public class DocumentSchema : BaseDataSchema
    {
        /// <summary>
        /// List of objects describing specific variants
        /// </summary>
        protected List<BaseObject> myVariants = new List<BaseObject>();
        [XmlArray("variants")]
        [XmlArrayItem("variant")]
        public List<BaseObject> Variants
        {
            get { return this.myVariants; }
            set { this.myVariants = value; }
        }

        public DocumentSchema() : this("") { }

        public DocumentSchema(
            String aInformationKindUniqueName) 
            : base(aInformationKindUniqueName, "documentSchema", BasicBusinessEntity.DocumentSchema)
        {

        }

        public void AddVariant(BaseObject aBaseObject)
        {
            this.myVariants.Add(aBaseObject);
        }

        /// <summary>
        /// Detect the informationCarrier settings used for this data schema
        /// </summary>
        /// <param name="aInformationCarrier">the information carrier to inspect</param>
        /// <param name="aTaskLog">may contain error messages</param>
        /// <returns>the detected settings. Returns null if none are detected</returns>
        public virtual InformationCarrier DetectSettings(InformationCarrier aInformationCarrier, ref TaskLog aTaskLog)
        {
            return null;
        }

    }
}
