using System.Xml.Serialization;
using raldelio.business.contacts;
using raldelio.business.tasks;
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.actions
{
	/// <summary>
	/// Represents a business process action actor.
	/// </summary>
	[XmlRoot(ElementName = "bpmActionActor", Namespace = "http://www.w3.org/2001/galdevio.xsd", IsNullable = false)]
	[XmlType("BpmActionActor", Namespace = "http://www.w3.org/2001/galdevio.xsd")]
	public class BpmActionActor : BaseObject
	{
        /// <summary>
        /// Both start null, so an actor may exist with no contact or role. The serializer then
        /// omits those elements.
        /// </summary>
        private UserContact myUserContact = null;
        private BpmActionActorRole myRole = null;
		
		/// <summary>
		/// Gets andsets the business task actor userContact.
		/// </summary>
		[XmlElement("userContact")]
		public UserContact UserContact
		{
			get
			{
				return myUserContact;
			}
			set
			{
				myUserContact = value;
			}
		}


		/// <summary>
		/// Gets and sets the actor role.
		/// </summary>
		[XmlElement("role")]
		public BpmActionActorRole Role
		{
			get
			{
				return myRole;
			}
            set 
            {
                myRole = value;
            }
		}


		/// <summary>
		/// Initializes members.
		/// </summary>
		public BpmActionActor()
		{
			
		}
		
	}
}
