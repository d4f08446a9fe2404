using System.Xml.Serialization;
using raldelio.data.objects;

namespace pbl_bizLibBpm_blb.classes.actions
{
    /// <summary>
    /// Stores actors role.
    /// </summary>
    public class BpmActionActorRole : BaseObject
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BpmActionActorRole() : base()
        {
        }

        #endregion Constructor
    }
}
