/*
 * Contract for data items identified by a settable string ID.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IDataItem
    {
        string ID { get; set; }
    }
}
