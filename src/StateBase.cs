/*
 * Base for states that a state host switches between; it adds a header, a description, loading
 * flags and a background load helper. Load runs the populating work on the thread pool and then
 * updates Loaded and Loading on the main window's dispatcher, while ChangeStateCommand watches
 * Loading to finish a deferred switch. ChangeState exposes a command view that asks the owning
 * IHaveState to switch to this state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace AlviVik.XAMLUtilities
{
    public class StateBase
        : ViewModelBase, IState
    {
        public static PropertyUpdatePropertyData StateDescriptionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(StateBase), "StateDescription");
        public static PropertyUpdatePropertyData LoadedProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(StateBase), "Loaded");

        private string _StateDescription;
        public string StateDescription {
            get { return StateDescriptionProperty.GetPropertyValue<string>(this, ref _StateDescription); }
            set{ StateDescriptionProperty.UpdatePropertyValue<string>(this, ref _StateDescription, value); }
        }

        private string stateHeader;
        public string StateHeader {
            get { return stateHeader; }
            set { this.UpdatePropertyValue<StateBase, string>("StateHeader", ref stateHeader, value); }
        }

        private bool loading;
        [CallOnChangedMethod]
        public bool Loading
        {
            get {return loading; }
            set { this.UpdatePropertyValue<StateBase, bool>("Loading", ref loading, value); }
        }

        protected void OnLoadingChanged(){
            // Stop the purging of objects while this thing is loading.
            WeakEventHelpers.SuspendPurge = Loading;
        }

        private bool _Loaded = false;
        public bool Loaded
        {
            get
            {
                return LoadedProperty.GetPropertyValue<bool>(this, ref _Loaded);
            }
            set
            {
                LoadedProperty.UpdatePropertyValue<bool>(this, ref _Loaded, value);
            }
        }
        /// <summary>
        /// Loads the state in another thread.
        /// </summary>
        /// <param name="creator">This method does the actually work of populating the state.</param>
        protected void Load(Action creator) {
            // Loading becomes true synchronously, so when PreLoad calls Load, ChangeStateCommand
            // sees the flag and defers the switch. The dispatcher is captured here on the calling
            // thread because the continuation runs on a pool thread.
            this.Loading = true;
            var dispatcher = System.Windows.Application.Current.MainWindow.Dispatcher;

            // Loaded is true only when creator did not throw. Loading is cleared before GetResult
            // rethrows any exception from creator on the dispatcher thread, so a waiting command
            // is still released.
            Task.Run(creator).ContinueWith(task => dispatcher.BeginInvoke(new Action(() => { this.Loaded = !task.IsFaulted; this.Loading = false; task.GetAwaiter().GetResult(); })));
        }

        /// <summary>
        /// Gives the opportunity to cancel closing the state.
        /// </summary>
        public virtual bool ConfirmClose(ref bool? save) {
            // Inheriting classes can override this but remember to check the CurrentState first.
            return true;
        }

        public virtual void PreLoad() {
        }

        public virtual CommandView ChangeState {
            get {
                object icon = null;
                var hasIcon = this as IHasIcon;
                if (hasIcon != null)
                    icon = hasIcon.Icon;
                // A new CommandView is built on each read. Description falls back to StateHeader
                // when StateDescription is null, and Icon is set only for IHasIcon states.
                return new CommandView(this.GetOwner<IHaveState>().ChangeStateCommand) { Parameter = this, Name = this.StateHeader, Description = this.StateDescription ?? this.StateHeader, Icon = icon };
            }
        }
    }
}
