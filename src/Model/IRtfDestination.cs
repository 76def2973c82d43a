/*
 * Contract for an RTF destination that exposes an untyped list of items.
 */
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
    public interface IRtfDestination
    {
        System.Collections.IList Items { get; }
    }
}
