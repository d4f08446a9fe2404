using raldelio.data.global;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace raldelio.business.tasks
{
        /// <summary>
        /// A named task group that can nest further groups under SubGroups, forming a tree.
        /// </summary>
        public class BusinessTaskGroup
    {
        [XmlAttribute("name")]
        public string Name
        {
            get { return this.myName; }
            set { this.myName = value; }
        }

        [XmlElement("description")]
        public GlobalObjectAttribute Description
        {
            get { return this.myDescription; }
            set { this.myDescription = value; }
        }

        [XmlArray("subGroups")]
        [XmlArrayItem("subGroup")]
        public List<BusinessTaskGroup> SubGroups
        {
            // The list is created on first read, so callers never get null. XmlSerializer also
            // fills a getter-only list through this getter.
            get
            {
                if (this.mySubGroups == null) this.mySubGroups = new List<BusinessTaskGroup>();
                return this.mySubGroups;
            }
        }

        private string myName;
        private GlobalObjectAttribute myDescription;
        private List<BusinessTaskGroup> mySubGroups;


        /// <summary>
        /// Create empty instance
        /// </summary>
        public BusinessTaskGroup() { }

        /// <summary>
        /// Returns a taskGroup in the subGroup list
        /// <param name="aName" mandatory="yes">Name of the tasks group to return</param>
        /// <returns>The BusinessTaskGroup with the given name. Returns null if no matachin subGroup exist</returns>
        /// </summary>
        public BusinessTaskGroup GetBusinessTaskGroupWithName(string aName)
        {
            // A null name matches nothing, so the loop cannot fail on aName.ToUpper().
            if (aName == null) return null;
            foreach(BusinessTaskGroup lTaskGroup in this.SubGroups)
            {
                // Match ignores case using the current culture and skips unnamed groups. Only
                // direct children are searched, and the first match wins if names repeat.
                if ((lTaskGroup.Name != null) && lTaskGroup.Name.ToUpper().Equals(aName.ToUpper()))
                {
                    return lTaskGroup;
                }
            }
            return null;
        }
    }
}
