/*
 * Records that an owner holds a resource identified by a string. Each record gets its own
 * generated id and a creation time, and the pool uses the resource and owner ids to count holders.
 */
using System;
using raldelio.data.objects;

namespace raldelio.system.resources
{
    public class ResourceAllocation
    {
        /// <summary>
        /// Set once per instance from BaseObject.NewGuid and exposed read-only, so even copies made
        /// with the same resource and owner have different ids.
        /// </summary>
        private readonly string _mId = BaseObject.NewGuid ();
        private DateTime _mCreationDate;
        private string _mAllocatedResourceId;
        private string _mOwnerId;
        
        public string Id
        {
            get
            {
                return _mId;
            }
        }

        public DateTime CreationDate
        {
            get { return _mCreationDate; }
            set { _mCreationDate = value; }
        }

        public string AllocatedResourceId
        {
            get { return _mAllocatedResourceId; }
            set { _mAllocatedResourceId = value; }
        }

        public string OwnerId
        {
            get { return _mOwnerId; }
            set { _mOwnerId = value; }
        }

        /// <summary>
        /// Leaves CreationDate at DateTime's default value and both ids null.
        /// </summary>
        public ResourceAllocation ()
        {
        }

        /// <summary>
        /// Stamps the local creation time. A null owner is allowed and kept as null.
        /// </summary>
        public ResourceAllocation ( string aAllocatedResourceId,
                                    string aOwnerId = null )
        {
            CreationDate = DateTime.Now;
            AllocatedResourceId = aAllocatedResourceId;
            OwnerId = aOwnerId;
        }
    }
}
