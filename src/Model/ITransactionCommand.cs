/*
 * Named command that wraps an inner action command and has a flag for creating a copy.
 */
namespace AlviVik.XAMLUtilities
{
    public interface ITransactionCommand : INamedCommand
    {
        INamedCommand ActionCommand { get; set; }

        bool CreateCopy { get; }
    }
}
