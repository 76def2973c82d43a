/*
 * Context that assigns owners to new view models and supplies the factory that resolution checks
 * first.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IViewModelOwnershipContext
    {
        void AssignOwnership(IOwnedObject viewModel);
        IViewModelFactory GetFactory();
    }
}
