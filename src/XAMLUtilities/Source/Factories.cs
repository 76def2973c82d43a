/*
 * Abstract base for view model factories that adds property change notification to the
 * IViewModelFactory create and test operations.
 */
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public abstract class ViewModelFactoryBase : NotifyPropertyChangedBase, IViewModelFactory
    {

        public abstract object CreateViewModel(object model, IViewModelOwnershipContext context);

        public abstract bool IsViewModel(object model, IViewModelOwnershipContext context);


    }
}
