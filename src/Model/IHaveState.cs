/*
 * View model with a settable current state, a command to change it and a host flag;
 * FindCurrentState follows CurrentState chains.
 */
using System.Windows.Input;

namespace AlviVik.XAMLUtilities
{
    public interface IHaveState : IViewModel
    {
        object CurrentState { get; set; }

        ICommand ChangeStateCommand { get; }

        bool HostState { get; }
    }
}
