/*
 * Stream source that wraps a settable base stream source.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IWrapperStreamSource : IStreamSource
    {
        IStreamSource BaseStreamSource { get; set; }
    }
}
