/*
 * Flags enum of object visibilities for XML serialization.
 */
using System;

using System.Xml.Serialization;


namespace raldelio.data.objects
{
    [Serializable]
    [XmlType("ObjectVisibility", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [Flags()]
    public enum ObjectVisibility {
        Public   = 0x0002,
        /// <summary>
        /// Private (0x6) includes Public's bit 0x2 and Restricted (0xE) includes both, so
        /// HasFlag(Public) is true for all three.
        /// </summary>
        Private  = 0x0006,
        Restricted = 0x000E,
        None     = 0x0010,
        Inherited = 0x0020
    }
}
