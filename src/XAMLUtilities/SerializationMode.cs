/*
 * Combinable flags choosing whether serialization handles the header, the body, export or
 * information.
 */
using System;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    [Flags]
    public enum SerializationMode
    {
        None            = 0x0,
        HandleHeader    = 0x1,
        HandleBody      = 0x2,
        Export          = 0x4,
        /// <summary>
        /// Equals 0x7, the three lower flags combined; Information is not part of it.
        /// </summary>
        ExportAll       = HandleHeader | HandleBody | Export,
        Information     = 0x8
    }
}
