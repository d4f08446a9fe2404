using raldelio.business.entities;

namespace cor_runtime_wdl.business.universe
{
    public static class Constants
    {
        /// <summary>
        /// The entity kinds the runtime universe instantiates business objects for.
        /// </summary>
        public static class BusinessEntityVariableTypes
        {
            /// <summary>
            /// A runtime business task, built from its task definition's class.
            /// </summary>
            public const BasicBusinessEntity Runtime = BasicBusinessEntity.Task;
        }
    }
}
