/*
 * Value-type key of two strings; default instances hold null Name and Id.
 */
using System;


namespace raldelio.system.script
{
    [Serializable]
    public struct DynamicScriptWordKey {
        public String Name;
        public String Id;
    }
}
