/*
 * Resize directions by compass edge or corner, plus None.
 */
namespace AlviVik.XAMLUtilities
{
    public enum ResizeWindowMode
    {
        None,
        W,
        E,
        N,
        NW,
        NE,
        S,
        SW,
        SE
    }
}
