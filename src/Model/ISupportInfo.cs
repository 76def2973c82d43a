/*
 * Owned, named object that exposes an inline header and an info object.
 */
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    public interface ISupportInfo : IOwnedObject, INamedObject
    {
        Inline Header { get; }
        object InfoObject { get; }
    }
}
