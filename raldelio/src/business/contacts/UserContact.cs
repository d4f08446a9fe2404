/*
 * Holds one contact record shaped for XmlSerializer: a display name, a string id and a numeric
 * user id, a kind, an email address and two phone numbers. The kind is written as an attribute on
 * the userContact element, and every other member is written as a child element. A new instance
 * has empty strings, a UserId of -1 and the kind User until its members are assigned.
 */
using System;
using System.Xml.Serialization;

namespace raldelio.business.contacts
{
	[Serializable()]
	[XmlType(TypeName="UserContact", Namespace="http://www.w3.org/2001/dkm.xsd")]
	[XmlRoot(ElementName="userContact", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class UserContact
	{	
		/// <summary>
		/// XmlSerializer writes these values by their member names, so renaming a member changes
		/// the XML it produces and the XML it accepts.
		/// </summary>
		[Serializable()]
		[XmlType(TypeName="UserContactKind", Namespace="http://www.w3.org/2001/dkm.xsd")]
		public enum UserContactKind
		{
			Domain,
			Contact,
			User,
			UserWorkgroup,
			Custom
		}

	    private String myName = "";
	    private String myId = "";
	    /// <summary>
	    /// Stays at -1 until assigned, which distinguishes an unset id from a real zero.
	    /// </summary>
	    private long myUserId = -1;
	    private UserContactKind myKind = UserContactKind.User;
	    private String myEmail = "";
	    private String mySmsPhone = "";
	    private String myVocalPhone = "";

        [XmlElement("name")]
        public String Name
        {
            get
            {
                return myName;
            }
            set
            {
                myName = value;
            }
        }

        [XmlElement("userId")]
        public long UserId 
        {
            get
            {
                return myUserId;
            }
            set
            {
                myUserId = value;
            }
        }

        [XmlElement("id")]
        public String Id
        {
            get
            {
                return myId;
            }
            set
            {
                myId = value;
            }
        }

        /// <summary>
        /// Serialized as the kind attribute rather than as a child element.
        /// </summary>
        [XmlAttribute("kind")]
        public UserContactKind Kind
        {
            get => myKind;
            set => myKind = value;
        }

        [XmlElement("email")]
        public String Email 
        {
            get => myEmail;
            set => myEmail = value;
        }

        [XmlElement("smsPhone")]
        public String SmsPhone
        {
            get => mySmsPhone;
            set => mySmsPhone = value;
        }

        [XmlElement("vocalPhone")]
        public String VocalPhone
        {
            get => myVocalPhone;
            set => myVocalPhone = value;
        }
	}
}
