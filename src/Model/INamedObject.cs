/*
 * Contract for objects with a settable string name.
 */
namespace AlviVik.XAMLUtilities
{
    public interface INamedObject
    {
        string Name { get; set; }
    }
}
