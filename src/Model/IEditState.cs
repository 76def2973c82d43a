namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Marks the state an edit puts up on its host, so that an edit of the same model is not started again.
    /// </summary>
    public interface IEditState
    {
    }
}
