/*
 * View model that wraps a settable model, can test whether it can wrap a given model and can
 * create a new one; wrappers can nest through Model, and the generic form gives the model a type.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IWrapperViewModel : IViewModel, IViewModelOwnershipContext
    {
        bool CanWrapModel(object model);

        object Model { get; set; }

        object CreateNewModel();
    }

    public interface IWrapperViewModel<TModelType> : IWrapperViewModel
    {
        new TModelType Model { get; set; }
    }
}
