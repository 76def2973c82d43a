/*
 * Holds .NET custom numeric format strings with positive;negative;zero sections, so NumberWithSign
 * renders 1234 as "+1,234", -5 with an en dash, and 0 as an em dash.
 */
namespace AlviVik.XAMLUtilities
{
  public static class NumberFormat
  {
    public static string CommasFormat = "#,#";
    public static string DashesForZeroFormat = "#,#;–#,#;—";
    public static string NumberWithSign = "+#,#;–#,#;—";
    public static string BonusFormat = "+#,#;–#,#;+0";
    public static string NumberWithSignOrNotApplication = "+#,#;–#,#;n/a";
    public static string NumberOrNotApplication = "#,#;–#,#;n/a";
    public static string ParenthesizedBonus = "(+#,#);(–#,#); ";
  }
}
