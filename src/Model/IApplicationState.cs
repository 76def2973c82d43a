/*
 * Contract joining state, wrapper view model, ownership context and current-state tracking, plus
 * an observable list of states.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IApplicationState : IState, IWrapperViewModel, IViewModelOwnershipContext, IHaveState
    {
        ObservableList<IState> StatesToClose { get; }
    }
}
