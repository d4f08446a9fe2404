using System;
using raldelio.business.universe;
using raldelio.data.context;

namespace cor_runtime_wdl.data.context
{
    /// <summary>
    /// A data context bound to the business universe of the application it runs in.
    /// </summary>
    public class RuntimeDataContext : DataContext
    {
        private BusinessUniverse myBusinessUniverse;

        public BusinessUniverse BusinessUniverse
        {
            get { return myBusinessUniverse; }
        }

        public RuntimeDataContext(BusinessUniverse aBusinessUniverse)
        {
            myBusinessUniverse = aBusinessUniverse;
        }
    }
}
