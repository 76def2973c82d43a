/*
 * Contract for objects that expose a read-only text description.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IDescribedObject
    {
        string Description { get; }
    }
}
