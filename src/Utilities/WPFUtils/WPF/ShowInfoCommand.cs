/*
 * Switches the nearest IHaveState owner, if any, to the owning InfoView, then asks that view to
 * show the command parameter.
 */
namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// This command shows information in the infoview.
    /// </summary>
    public class ShowInfoCommand : CommandBase<object, InfoView>
    {
        protected override void ExecuteOverride(object parameter)
        {
            IHaveState stateowner = this.GetOwner<IHaveState>();
            if (stateowner != null)
            {
                stateowner.CurrentState = this.Owner;
            }

            this.Owner.ShowObject(parameter);
        }
    }
}
