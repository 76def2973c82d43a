namespace AlviVik.XAMLUtilities
{
	using System;

    /// <summary>
    /// This command is used to show popup. It cannot be added to the visual tree.
    /// </summary>
    public class ShowPopupCommand : CommandBase<object>
    {
        private Action<bool?> _OnComplete;
        public static PropertyUpdatePropertyData OnCompleteProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ShowPopupCommand), "OnComplete");
        /// <summary>
        /// Performed when the popup is closed.
        /// </summary>
        public Action<bool?> OnComplete
        {
            get { return OnCompleteProperty.GetPropertyValue(this, ref this._OnComplete); }
            set { OnCompleteProperty.UpdatePropertyValue(this, ref this._OnComplete, value); }
        }

        protected override void ExecuteOverride(object parameter)
        {
            // A PopupView is shown as it is. Any other parameter, including null, is wrapped in a
            // new PopupView.
            PopupView popupView = parameter as PopupView;

            // Makes it easy to pass a target to this command.
            if (popupView == null)
            {
                popupView = new PopupView(parameter);
            }

            // OnComplete is read when the command runs, so assigning a new one later does not
            // affect an open popup.
            PopupWindow.ShowDialog(popupView, this.OnComplete);
        }
    }
}
