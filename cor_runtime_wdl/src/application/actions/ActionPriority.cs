using System;

namespace cor_runtime_wdl.application.actions
{
    /// <summary>
    /// Priority of an action execution order.
    /// </summary>
    [Serializable]
    public enum ActionPriority
    {
        Low,
        Normal,
        High
    }
}
