namespace AlviVik.XAMLUtilities
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// This is a specialized DelegateCommand for asynchronous commands; i.e., commands that need to
    /// spawn off a thread to execute asynchronously on another thread and thus prevent UI locking.
    ///
    /// It extends the DelegateCommand to provide tracking of whether or not the command is running, 
    /// and disables the command once started until it completes: this way we don't run a command that
    /// is also running.
    /// </summary>
    /// <typeparam name="TParameterType">The command's parameter type.</typeparam>
    public class AsyncDelegateCommand<TParameterType> : DelegateCommand<TParameterType>
    {
        public static PropertyUpdatePropertyData IsRunningProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(AsyncDelegateCommand<TParameterType>), "IsRunning");
        private bool _IsRunning;
       [CallOnChangedMethod]
        public bool IsRunning
        {
            get { return IsRunningProperty.GetPropertyValue(this, ref this._IsRunning); }
            set { IsRunningProperty.UpdatePropertyValue(this, ref this._IsRunning, value); }
        }

        /// <summary>
        /// CanExecuteChanged is raised whenever IsRunning flips, so bound controls disable while
        /// running and enable again afterwards.
        /// </summary>
        protected void OnIsRunningChanged()
        {
            // Trigger CanExecute
            this.FireCanExecuteChanged();
        }

        protected override bool CanExecuteOverride(TParameterType parameter)
        {
            // Can't execute if we're running
            if (this.IsRunning)
            {
                return false;
            }

            return base.CanExecuteOverride(parameter);
        }

        public static PropertyUpdatePropertyData ExecuteAsyncProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(AsyncDelegateCommand<TParameterType>), "ExecuteAsync");
        private Action<TParameterType> _ExecuteAsync;
        /// <summary>
        /// Handle the asynchronous execution
        /// </summary>
        public Action<TParameterType> ExecuteAsync
        {
            get { return ExecuteAsyncProperty.GetPropertyValue(this, ref this._ExecuteAsync); }
            set { ExecuteAsyncProperty.UpdatePropertyValue(this, ref this._ExecuteAsync, value); }
        }

        /// <summary>
        /// Handle the asynchronous query
        /// </summary>
        /// <param name="parameter">
        /// The parameter used to affect the execution.
        /// </param>
        protected override void ExecuteOverride(TParameterType parameter)
        {
            // ExecuteAsync runs on a worker; the synchronous Execute from the base runs only after
            // it finishes, back on the UI thread. If ExecuteAsync is null, neither one runs.
            // Application.Current.MainWindow must exist at this point, because its dispatcher is
            // taken before the task starts.
            if (this.ExecuteAsync != null)
            {
                // Notify that we're currently running, so any attempts to run later will fail.
                this.IsRunning = true;

                // Grab access to the dispatcher before we start executing
                // ReSharper disable PossibleNullReferenceException
                Dispatcher dispatcher = Application.Current.MainWindow.Dispatcher;
                // ReSharper restore PossibleNullReferenceException

                // Begin executing, and add a callback to preform on complete
                Task.Run(() => this.ExecuteAsync(parameter)).ContinueWith(
                                              ar =>
                                                  {
                                                      // Move back to the primary thread
                                                      dispatcher.BeginInvoke(
                                                          new Action(
                                                              delegate
                                                                  {
                                                                      // we're done
                                                                      try
                                                                      {
                                                                          // Any exception from ExecuteAsync is rethrown here
                                                                          // on the UI thread, and in that case the base
                                                                          // Execute is skipped.
                                                                          ar.GetAwaiter().GetResult();
                                                                          base.ExecuteOverride(parameter); 
                                                                      }
                                                                      finally
                                                                      {
                                                                          // This is in finally, so IsRunning is cleared even
                                                                          // on failure and the command is not left disabled.
                                                                          this.IsRunning = false;
                                                                      }
                                                                  }
                                                              // This shouldn't cause a memory leak; this is a local variable
                                                              // each time.
                                                              // ReSharper disable AccessToModifiedClosure
                                                              ));
                                                      // ReSharper restore AccessToModifiedClosure
                                                  }
                                              );
            }
        }
    }

    /// <summary>
    /// This is a specialized DelegateCommand for asynchronous commands; i.e., commands that need to
    /// spawn off a thread to execute asynchronously on another thread and thus prevent UI locking.
    ///
    /// It extends the DelegateCommand to provide tracking of whether or not the command is running, 
    /// and disables the command once started until it completes: this way we don't run a command that
    /// is also running.
    /// </summary>
    public class AsyncDelegateCommand : AsyncDelegateCommand<object>
    {
    }
}
