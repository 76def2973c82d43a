/*
 * Editable view model that hands out edit states and an edit host, commits or reverts changes, and
 * reports whether editing is under way.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IRootEditableViewModel : IEditableViewModel
    {
        IHaveState GetEditState(ITransactionCommand command);

        IHaveState GetEditHost();

        void CommitChanges();
        void RevertChanges();

        IRootEditableViewModel ThingToEdit { get; set; }

        bool IsEditing { get; }
    }
}
