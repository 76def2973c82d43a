/*
 * Contract that links an indexable item to its owning indexable and adds a settable body-loaded
 * flag.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IIndexable
    {
        bool IsBodyLoaded { get; set; }
        IIndexable OwningIndexable { get; set; }
    }
}
