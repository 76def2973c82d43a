/*
 * Owned view model with a view ID, a drag model and a handler for dropped file names.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IViewModel : IOwnedObject
    {
        string ViewID { get; set; }

        object DragModel { get; }

        void AcceptFileDrop(string[] fileNames);
    }
}
