/*
 * Serializes a user role as an XML businessRole element that holds an isDefault flag and an
 * embedded rightStatement, whose rules UserRightStatement reads and merges.
 */
using System;
using System.Xml.Serialization;
using raldelio.business.entities;
using raldelio.data.objects;
using cor_runtime_wdl.application.rights;

namespace cor_runtime_wdl.business.roles
{
    /// <summary>
    /// A role of a project's users, carrying the rights its members get.
    /// </summary>
    [Serializable]
    [XmlType("BusinessRole", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName = "businessRole", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    public class BusinessRole : BaseObject
    {
        private bool myIsDefault;
        /// <summary>
        /// Starts as an empty statement, so a role that is built, or deserialized without a
        /// rightStatement element, still returns a non-null statement unless the setter is given
        /// null.
        /// </summary>
        private UserRightStatement myRightStatement = new UserRightStatement();

        public BusinessRole() : base("businessRole", BasicBusinessEntity.BusinessRole)
        {
        }

        [XmlElement("isDefault")]
        public bool IsDefault
        {
            get { return myIsDefault; }
            set { myIsDefault = value; }
        }

        [XmlElement("rightStatement")]
        public UserRightStatement RightStatement
        {
            get { return myRightStatement; }
            set { myRightStatement = value; }
        }
    }
}
