/*
 * Switches the owner's current state to the command parameter, but defers the switch when the
 * parameter is an IState that is still loading after PreLoad. While it waits, LoadingState makes
 * further executions return at once, and a PropertyChanged handler watches for Loading to turn
 * false before it unsubscribes and completes the switch.
 */
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public class ChangeStateCommand : CommandBase<object>
    {
        private bool loadingState;
        public bool LoadingState
        {
            get { return this.loadingState; }
            set{ this.UpdatePropertyValue<ChangeStateCommand, bool>("LoadingState", ref this.loadingState, value); }
        }

        protected override void ExecuteOverride(object parameter) {
            // Prevent race conditions
            if (this.LoadingState)
                return;

            var state = parameter as IState;
            if(state != null){
                state.PreLoad();
                // PreLoad may start a background load (StateBase.Load sets Loading to true at
                // once); in that case the owner's CurrentState is assigned later, in
                // state_PropertyChanged.
                if(state.Loading){
                    state.PropertyChanged += this.state_PropertyChanged;
                    this.LoadingState = true;
                    return;
                }
            }

            this.GetOwner<IHaveState>().CurrentState = parameter;
        }

        private void state_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "Loading")
                return;
            var state = sender as IState;
            if (state != null && !state.Loading)
            {
                // Loading is over, reset values.
                state.PropertyChanged -= this.state_PropertyChanged;
                this.LoadingState = false;
                this.GetOwner<IHaveState>().CurrentState = sender;
            }
        }
    }
}
