/*
 * Change-notifying command with a name, icon and description that can raise CanExecuteChanged on
 * demand and flags whether its parameter is cloned.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
    public interface INamedCommand : ICommand, INamedObject, IHasIcon, INotifyPropertyChanged
    {
        string Description { get; set; }
        void FireCanExecuteChanged();
        bool CloneParameter { get; set; }
    }
}
