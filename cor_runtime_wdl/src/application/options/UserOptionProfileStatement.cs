using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using raldelio.data.objects;

namespace cor_runtime_wdl.application.options
{
    /// <summary>
    /// A user's named set of option profiles; each profile is an object detail whose description
    /// holds the profile name.
    /// </summary>
    [Serializable]
    [XmlType("UserOptionProfileStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class UserOptionProfileStatement
    {
        private string myName;
        private List<ObjectDetail> myProfiles = new List<ObjectDetail>();

        [XmlElement("name")]
        public string Name
        {
            get { return myName; }
            set { myName = value; }
        }

        [XmlArray("profiles")]
        [XmlArrayItem("profile")]
        public List<ObjectDetail> Profiles
        {
            get { return myProfiles; }
            set { myProfiles = value; }
        }

        /// <summary>
        /// The profile with this name (ignoring case); an empty, unlisted profile when there is none.
        /// </summary>
        public ObjectDetail GetProfile(string aName)
        {
            return myProfiles.FirstOrDefault(p => p.Description != null && aName != null && p.Description.ToLower() == aName.ToLower()) ?? new ObjectDetail() { Description = aName };
        }

        /// <summary>
        /// The profile with this name, added first when there is none.
        /// </summary>
        public ObjectDetail AddProfile(string aName)
        {
            ObjectDetail lProfile = GetProfile(aName);
            if (!myProfiles.Contains(lProfile))
            {
                myProfiles.Add(lProfile);
            }
            return lProfile;
        }
    }
}
