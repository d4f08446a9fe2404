/*
 * Serves as the base for named, XML-serializable objects. Each instance carries a GUID id, a
 * generated name, title and description attributes, string timestamps, specification levels, a
 * visibility, a lock flag and a business-entity tag. It derives from MarshalByRefObject, and its
 * lifetime override gives remoted instances no expiring lease. The virtual methods for visibility,
 * locking, cloning and checking act only on this instance in their base form.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using raldelio.data.@global;
using raldelio.data.information;
using raldelio.business.entities;
using raldelio.system.tracking;

namespace raldelio.data.objects
{
	[Serializable()]
	[XmlType(TypeName="BaseObject", Namespace="http://www.w3.org/2001/dkm.xsd")]
	[XmlRoot("baseObject", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	public class BaseObject: MarshalByRefObject
	{	
		/// <summary>
		/// Each instance gets a new GUID string. Deserialization replaces it through the Id setter.
		/// </summary>
		private String myId = BaseObject.NewGuid();
		private String myNamePreffix = "Object";
		private String myName = "";
		private GlobalObjectAttribute myTitle = new GlobalObjectAttribute();
		private GlobalObjectAttribute myDescription = new GlobalObjectAttribute();
		
		/// <summary>
		/// Local time, kept as text in a fixed format; DeclareUpdate rewrites the modification
		/// stamp in the same format.
		/// </summary>
		private String myCreationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
		private String myLastModificationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
		
		private List<InformationSpecificationLevel> mySpecificationLevels = new List<InformationSpecificationLevel>();
		
		private ObjectVisibility myVisibility = ObjectVisibility.Public;
		
		private bool myIsLocked = false;
		
		private BasicBusinessEntity myBasicBusinessEntity = BasicBusinessEntity.None;
		
		// ########################### BASIC ATTRIBUTES METHODS ####################  
		
		public BaseObject()
			:this(null, BasicBusinessEntity.None)
		{
		}

		/// <summary>
		/// A null or empty prefix keeps the default "Object".
		/// </summary>
		public BaseObject(String aNamePreffix, BasicBusinessEntity aBasicBusinessEntity)
		{
			if(!string.IsNullOrEmpty(aNamePreffix))
			{
			    myNamePreffix = aNamePreffix;
			}
			
			BasicBusinessEntity = aBasicBusinessEntity;

			// The name is the prefix followed by the current tick count, for example "Object" plus
			// the digits of DateTime.Now.Ticks. Two objects created within the same tick therefore
			// get the same name.
			myName = myNamePreffix + DateTime.Now.Ticks.ToString();
		}
		
		[XmlAttribute("id")]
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
		
		[XmlAttribute("name")]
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
		
		[XmlElement("title")]
		public GlobalObjectAttribute Title
		{
			get
			{
				return myTitle;
			}
			set
			{
				myTitle = value;
			}
		}
		
		[XmlElement("isLocked")]
		public bool IsLocked
		{
			get
			{
				return myIsLocked;
			}
			set
			{
				myIsLocked = value;
			}
		}
		
		[XmlElement("description")]
		public GlobalObjectAttribute Description
		{
		    get
		    {
		        return myDescription;
		    }
		    set
		    {
		        myDescription = value;
		    }
		}
		
		[XmlElement("creationDate")]
		public String CreationDate
		{
		    get
		    {
		        return myCreationDate;
		    }
		    set
		    {
		        myCreationDate = value;
		    }
		}
		
		[XmlElement("lastModificationDate")]
		public String LastModificationDate
		{
		    get
		    {
		        return myLastModificationDate;
		    }
		    set
		    {
		        myLastModificationDate = value;
		    }
		}
		
		[XmlArray("SpecificationLevels")]
		[XmlArrayItem("level")]
		public List<InformationSpecificationLevel> SpecificationLevels
		{
		    get
		    {
		       return mySpecificationLevels;
		    }
		    set
		    {
		        mySpecificationLevels = value;
		    }			
		}
		
		[XmlElement("visibility")]
		public ObjectVisibility Visibility
		{
			get
			{
				return myVisibility;
			}
			set
			{
				myVisibility = value;
			}
		}

		/// <summary>
		/// Excluded from XML, so a deserialized object gets None from the parameterless
		/// constructor.
		/// </summary>
		[XmlIgnore]
		public BasicBusinessEntity BasicBusinessEntity
		{
			get => myBasicBusinessEntity; 
			set => myBasicBusinessEntity = value; 
		}

		// ###################################### CLASS METHODS ########################
		
		public override object InitializeLifetimeService()
		{
		    // Returning null gives a remoted instance an infinite lease, so its proxy does not
		    // expire.
		    return null;
		}
		
		public virtual void DeclareUpdate()
		{
			// Only refreshes the timestamp; callers must call this themselves after changing an
			// object.
			this.LastModificationDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
		
		public void Update(BaseObject aUpdateBaseObject)
		{
			if(aUpdateBaseObject != null)
			{
			    // Only Title and Description are taken from the source, cloned so that the two
			    // objects do not share them; every other member keeps its value.
			    this.Title = aUpdateBaseObject.Title.Clone();
			    this.Description = aUpdateBaseObject.Description.Clone();
			}
		}
		    
		public void AddSpecificationLevel(InformationSpecificationLevel aInformationSpecificationLevel)
		{
			// Adding None discards all previously added levels and leaves a list holding only
			// None.
			if(mySpecificationLevels == null || aInformationSpecificationLevel == InformationSpecificationLevel.None)
				mySpecificationLevels = new List<InformationSpecificationLevel>();
			
			mySpecificationLevels.Add(aInformationSpecificationLevel);
		}
		
		public virtual void ApplyVisibility(ObjectVisibility aObjectVisibility, bool aIsRecursive = true)
		{
			// The base version sets only this object's visibility.
			this.Visibility = aObjectVisibility;
		}
		
		public virtual void Lock(bool aIsRecursive = true)
		{
			myIsLocked = true;
		}
		
		public virtual void Unlock(bool aIsRecursive = true)
		{
			myIsLocked = false;
		}  

        public static String NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
        
        
        /// <summary>
        /// Falls back in order: the requested variant, then the default variant, then Name, then
        /// "". For example, if no "fr" label exists and "*" holds "Report", GetTitleLabel("fr")
        /// returns "Report".
        /// </summary>
        public String GetTitleLabel(String aVariantName = "*", String aDefaultVariantName = "*")
        {
        	if(myTitle == null)
        		return "";
        	
        	String lLabel = myTitle.GetLabel(aVariantName);
        	if(string.IsNullOrEmpty(lLabel))
        		lLabel = myTitle.GetLabel(aDefaultVariantName);
        	if(string.IsNullOrEmpty(lLabel))
        		lLabel = myName;
			
        	if(lLabel == null)
        		lLabel = "";
			
        	return lLabel;
        }
        
        /// <summary>
        /// Unlike GetTitleLabel, this never falls back to Name, so a missing label yields "".
        /// </summary>
        public String GetDescriptionLabel(String aVariantName = "*", String aDefaultVariantName = "*")
        {
        	if(myDescription == null)
        		return "";
        	
        	String lLabel = myDescription.GetLabel(aVariantName);
        	if(string.IsNullOrEmpty(lLabel))
        		lLabel = myDescription.GetLabel(aDefaultVariantName);
			
        	if(lLabel == null)
        		lLabel = "";
			
        	return lLabel;
        }
		
		public virtual BaseObject Clone()
		{
			// The copy gets a new Id, a generated Name, fresh timestamps and the None business
			// entity, because only the listed members are carried over.
			return new BaseObject(){
				Description = this.Description.Clone(),
				Title = this.Title.Clone(),
				SpecificationLevels = new List<InformationSpecificationLevel>(this.SpecificationLevels),
				IsLocked = this.IsLocked,
				Visibility = this.Visibility
			};
		}

		public virtual TaskLog Check()
		{
			// The base version returns a new TaskLog without recording anything.
			return new TaskLog();
		}


	}
}
