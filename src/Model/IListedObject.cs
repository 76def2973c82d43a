/*
 * Contract for objects that hold a settable reference to their parent list.
 */
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
    public interface IListedObject
    {
        System.Collections.IList ParentList { get; set; }
    }
}
