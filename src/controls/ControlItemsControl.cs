namespace AlviVik.XAMLUtilities {
    using System.Windows.Controls;

    /// <summary>
    /// The control a <see cref="ListViewModel"/> shows its items in unless it is given another (<see cref="ListViewModel.DefaultViewCreator"/>):
    /// a <see cref="ListView"/>, so that a <see cref="GridViewModel"/> can give it its <see cref="GridView"/>; its own type lets styles
    /// tell it from other list views.
    /// </summary>
    public class ControlItemsControl : ListView {
    }
}
