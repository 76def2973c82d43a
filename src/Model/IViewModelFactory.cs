/*
 * Decides whether an object already counts as the view model for a context, and creates a view
 * model when it does not.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IViewModelFactory
    {
        bool IsViewModel(object model, IViewModelOwnershipContext context);
        object CreateViewModel(object model, IViewModelOwnershipContext context);
    }
}
