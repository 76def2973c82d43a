/*
 * Contract that exposes an IHaveState instance as a state tracker.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IHaveStateTracker
    {
        IHaveState StateTracker { get; }
    }
}
