/*
 * Describes one configured connection as XML-serializable data: the unique name of the connection
 * kind it configures and an ObjectDetail holding its options, on top of the attributes inherited
 * from BaseObject. A new instance starts with an empty kind name and a fresh ObjectDetail. Clone
 * builds a separate instance from these values.
 */
using raldelio.data.global;
using raldelio.data.information;
using raldelio.data.objects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace raldelio.data.connections
{
    [Serializable]
    [XmlType("ConnectionConfiguration", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName="connectionConfiguration", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class ConnectionConfiguration : BaseObject
    {
        [XmlElement("connectionKindUniqueName")]
        public String ConnectionKindUniqueName
        {
            get { return this.myConnectionKindUniqueName; }
            set { this.myConnectionKindUniqueName = value; }
        }

        [XmlElement("optionDetail")]
        public ObjectDetail OptionDetail
        {
            get { return this.myOptionDetail; }
            set { this.myOptionDetail = value; }
        }

        /// <summary>
        /// Unique name of the connection's  kind configured
        /// </summary>
        private string myConnectionKindUniqueName = "";

        /// <summary>
        /// Object detail containing headers and properties
        /// </summary>
        private ObjectDetail myOptionDetail = new ObjectDetail();

        /// <summary>
        /// XmlSerializer needs this constructor to create the object before it fills it in, and the
        /// field initializers still give an empty kind name and a new ObjectDetail.
        /// </summary>
        public ConnectionConfiguration() { }

        public ConnectionConfiguration(String aConnectionKindUniqueName)
        {
            this.myConnectionKindUniqueName = aConnectionKindUniqueName;
        }

        /// <summary>
        /// Title, Description and OptionDetail are copied through their own Clone methods.
        /// SpecificationLevels goes into a new list holding the same items, so adding to or
        /// removing from the copy's list leaves this list unchanged. The kind name, Visibility and
        /// IsLocked are assigned directly.
        /// </summary>
        public ConnectionConfiguration Clone()
        {

            ConnectionConfiguration lConnectionConfiguration = new ConnectionConfiguration()
            {
                ConnectionKindUniqueName = ConnectionKindUniqueName,
                Description = Description.Clone(),
                Title = Title.Clone(),
                SpecificationLevels = new List<InformationSpecificationLevel>(SpecificationLevels),
                Visibility = Visibility,
                IsLocked = IsLocked,
                OptionDetail =  OptionDetail.Clone()
            };
            return lConnectionConfiguration;
        }

    }

}
