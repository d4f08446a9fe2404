using System;

namespace cor_runtime_wdl.application.system
{
    /// <summary>
    /// The mode an application manager runs in.
    /// </summary>
    [Serializable]
    public enum RuntimeMode
    {
        Runtime
    }
}
