using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using raldelio.data.@global;

namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// Stores the action dynamic profile configuration.
    /// </summary>
    [XmlRoot(ElementName = "bpmActionProfileStatement", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("BpmActionProfileStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [Serializable]
    public class BpmActionProfileStatement : MarshalByRefObject
    {
        #region Private Members

        /// <summary>
        /// The _action id
        /// </summary>
        private string myActionId;

        /// <summary>
        /// The profile
        /// </summary>
        private List<BpmActionProfile> myProfiles = new List<BpmActionProfile>();

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets or sets the action id.
        /// </summary>
        /// <value>
        /// The action id
        /// </value>
        [XmlElement("actionId")]
        public string ActionId
        {
            get { return myActionId; }
            set { myActionId = value; }
        }

        /// <summary>
        /// Stores action dynamic profile configuration.
        /// </summary>
        /// <value>
        /// The profiles
        /// </value>
        [XmlArray("profiles"), XmlArrayItem("profiles")]
        public List<BpmActionProfile> Profiles
        {
            // Each item is stored under an element also named profiles. That name is the stored
            // form and must stay as it is for existing files to load.
            get { return myProfiles; }
            set { myProfiles = value; }
        }

        #endregion Public Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmActionProfileStatement"/> class.
        /// </summary>
        public BpmActionProfileStatement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BpmActionProfileStatement"/> class.
        /// </summary>
        /// <param name="aActionId">The _action id</param>
        public BpmActionProfileStatement(string aActionId)
        {
            myActionId = aActionId;
        }

        /// <summary>
        /// Initializes the lifetime service.
        /// </summary>
        /// <returns>the lifetime service object</returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives this remoted object an infinite lease, so it is not
            // disconnected after a lease timeout.
            return null;
        }

        /// <summary>
        /// Add a BpmActionProfile to the statement.
        /// </summary>
        /// <param name="aBpmActionProfile">The action profile.</param>
        public void AddProfile(BpmActionProfile aBpmActionProfile)
        {
            // Profiles are unique by name: a profile whose name is already present is silently
            // dropped and the first one is kept.
            if (myProfiles.Any(aProfile => aProfile.Name == aBpmActionProfile.Name))
            {
                return;
            }
            myProfiles.Add(aBpmActionProfile);
        }

        /// <summary>
        /// Gets a profile based on the identifier.
        /// </summary>
        /// <param name="aId">The profile identifier.</param>
        /// <returns>A BpmActionProfile instance or <code>null</code> if not found by the messaged identifier</returns>
        public BpmActionProfile GetProfileWithId(string aId)
        {
            // A null id matches nothing. Otherwise the first profile with an equal id is returned,
            // or null when there is none.
            if (aId == null)
            {
                return null;
            }
            return myProfiles.Where(aProfile => aProfile.Id == aId).FirstOrDefault();
        }

        /// <summary>
        /// Generate and return a action profile name.
        /// </summary>
        public string GenerateActionProfileName()
        {
            string aName = "";
            string aBaseName = "Profile ";
            int counter = 0;
            // Picks the lowest unused number from 1 up, filling gaps. With "Profile 1" and
            // "Profile 3" present the result is "Profile 2"; with no profiles it is "Profile 1".
            // The name comparison is case-sensitive.
            do
            {
                counter += 1;
                aName = aBaseName + counter.ToString();
            }
            while (myProfiles.Any(p => p.Name == aBaseName + counter.ToString()));

            return aName;
        }

        /// <summary>
        /// Generate and return a action profile title.
        /// </summary>
        public GlobalObjectAttribute GenerateActionProfileTitle()
        {
            GlobalObjectAttribute aTitle = new GlobalObjectAttribute();

            string aBaseTitle = "Profile ";
            int counter = 0;
            // Same search as for names, but against the title labels read with "*", "*". The new
            // title stores its value under "*" only.
            do
            {
                counter += 1;
            }
            while (myProfiles.Any(p => p.GetTitleLabel("*", "*") == aBaseTitle + counter.ToString()));
            aTitle.AddValue("*", aBaseTitle + counter.ToString());

            return aTitle;
        }
    }
}
