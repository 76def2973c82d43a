/*
 * Four property storage priority levels, from initialization down to low.
 */
namespace AlviVik.XAMLUtilities
{
    public enum PropertyStoragePriority
    {
        Initialization,
        High,
        Medium,
        Low
    }
}
