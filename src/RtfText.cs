/*
 * Writes Text as RTF. Backslashes are escaped first so the backslashes added for braces are not
 * doubled, e.g. a{b} becomes a\{b\}.
 */
namespace AlviVik.XAMLUtilities
{
    public class RtfText : RtfItem
    {
        public RtfText(string text) {
            this.Text = text;
        }
    
        public string Text { get; set; }
        public override void Save(RtfContext context) {
            context.Output.Write(this.Text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}"));
        }
    }
}
