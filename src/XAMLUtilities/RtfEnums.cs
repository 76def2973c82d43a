/*
 * Enums for RTF handling: the current nesting scope and the RTF font family kinds.
 */
namespace AlviVik.XAMLUtilities
{
    public enum RtfScope
    {
        Normal,
        Group,
        Table,
        TableRow,
        TableCell
    }

    public enum RtfFontFamily
    {
        Nil,
        Roman,
        Swiss,
        Modern,
        Script,
        Decor,
        Tech,
        Bidi
    }
}
