/*
 * Gives a view model an owner by walking the visual tree up from View to the first ancestor whose
 * DataContext is another IViewModel. If no such ancestor exists yet, it listens for Loaded on the
 * topmost element reached and tries again. It re-hooks after each failed attempt until an owner is
 * assigned.
 */
using System.Windows;
using System.Windows.Media;

namespace AlviVik.XAMLUtilities
{
    public class DependencyObjectViewModelOwnershipContext : IViewModelOwnershipContext
    {

        public DependencyObject View { get; set; }

        public void AssignOwnership(IOwnedObject viewModel)
        {
            DependencyObject topElement = null;
            RoutedEventHandler handler = null;
            // Each run first unhooks itself from the previous top element, so at most one Loaded
            // subscription is held at a time.
            handler = (a, b) => {
                if (topElement != null)
                    ((IInputElement)topElement).RemoveHandler(FrameworkElement.LoadedEvent, handler);

                // A null result means an owner was assigned, so no new Loaded handler is added.
                topElement = AssignOwnership(View, viewModel);
                if (topElement != null)
                    ((IInputElement)topElement).AddHandler(FrameworkElement.LoadedEvent, handler);
            };
            // The first attempt runs at once; later ones run only when the top element raises
            // Loaded.
            handler(View, null);
        }


        /// <summary>
        /// Returns null once an owner is set; otherwise returns the topmost element reached, which
        /// is the view itself when it has no parent.
        /// </summary>
        private static DependencyObject AssignOwnership(DependencyObject view, IOwnedObject owned)
        {
            //we start at parent level
            DependencyObject last = null;
            var parent = VisualTreeHelper.GetParent(view);
            last = view;
            while (parent != null)
            {
                var dataContext = parent.GetValue(FrameworkElement.DataContextProperty);
                // Skips a DataContext that is the owned object itself, so a view model is never
                // made its own owner.
                if (dataContext != owned && dataContext is IViewModel)
                {
                    owned.Owner = dataContext;
                    return null;
                }

                last = parent;
                parent = VisualTreeHelper.GetParent(parent);
            }

            return last;
        }

        public static DependencyObjectViewModelOwnershipContext Get(DependencyObject obj)
        {
            return new DependencyObjectViewModelOwnershipContext() { View = obj };
        }


        /// <summary>
        /// Resolves the factory from the view this context was created for.
        /// </summary>
        public IViewModelFactory GetFactory()
        {
            return AlviVik.XAMLUtilities.ViewModel.GetFactory(View);
        }
    }
}
