using raldelio.data.connections;
using System;

namespace raldelio.data.settings
{
	/// <summary>
	/// Class describing all connections available in the project
	/// </summary>
	public class ConnectionSettings : MarshalByRefObject
	{
		/// <summary>
		/// The configuration of a connection 
		/// </summary>
		protected ConnectionConfiguration myConnectionConfiguration;

        /// <summary>
        /// ConnectionConfiguration
        /// </summary>
        public ConnectionConfiguration Configuration
        {
            get
            {
                return this.myConnectionConfiguration;
            }
        }
		
		/// <summary>
		/// Unique name of the connection's  kind configured
		/// </summary>
        public String ConnectionKindUniqueName
        {
            get
            {
                // A missing configuration yields an empty string, not null, so callers can compare
                // without a null check.
                if (this.myConnectionConfiguration != null)
                {
                    return this.myConnectionConfiguration.ConnectionKindUniqueName;
                }
                return "";
            }
        }

        /// <summary>
		/// Standard constructor
		/// </summary>
		public ConnectionSettings() : base() {
            // Initialize is virtual, so a subclass override runs here, before the subclass's own
            // constructor body.
            this.Initialize();
		}
		
		/// <summary>
		/// Standard constructor
		/// </summary>
		public ConnectionSettings(ConnectionConfiguration aConnectionConfiguration) : base() {
    	    // Set the configuration before Initialize, so an override can already read
    	    // Configuration.
    	    this.myConnectionConfiguration = aConnectionConfiguration;
            this.Initialize();
		}

        /// <summary>
        /// A null lease keeps this remoted object alive for the whole process.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
		
		/// <summary>
		/// Hook for subclasses, and empty by default. It must not depend on fields that the
		/// subclass constructor sets.
		/// </summary>
		protected virtual void Initialize()
		{
			
		}
	}
}
