using System;

namespace cor_runtime_wdl.application.actions
{
    /// <summary>
    /// Kind of an action a visitor makes, as written to the navigation log.
    /// </summary>
    [Serializable]
    public enum ActionKind
    {
        Navigation
    }
}
