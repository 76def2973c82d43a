/*
 * Contract for an application view model that can save and exposes an info view.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IApplicationViewModel
    {
        void Save();

        InfoView InfoView { get; }
    }
}
