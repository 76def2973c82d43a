/*
 * Gives an editable view a reset command, created on first access with confirmation turned off.
 * When the view attaches to its model, that model becomes the owner of the command's model.
 */
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
  public class ValueResetView : EditableViewModel
  {
    public ValueResetView(INotifyPropertyChanged model)
      : base(model)
    {
    }

    private CommandView resetCommand;
    public CommandView ResetCommand
    {
      get
      {
        if (resetCommand == null)
        {
          resetCommand = new CommandView(new ResetCommand() { ConfirmReset = false });
        }
        return resetCommand;
      }
    }

    protected override void AttachToModel()
    {
      base.AttachToModel();
      (ResetCommand.Model as IOwnedObject).Owner = Model;
    }
  }
}
