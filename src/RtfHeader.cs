/*
 * Writes the RTF header body: the ANSI charset word, default font 0, then the font table and the
 * color table, in the order an RTF header uses. The output begins \ansi \deff0 .
 */
namespace AlviVik.XAMLUtilities
{
    public class RtfHeader : RtfItem
    {
        public RtfHeader() {
            this.FontTable = new RtfFontTable();
            this.ColorTable = new RtfColorTable();
        }

        public RtfFontTable FontTable { get; private set; }
        public RtfColorTable ColorTable { get; private set; }
        public override void Save(RtfContext context) {
            context.WriteControlWord("ansi", null);
            context.WriteControlWord("deff", 0);
            this.FontTable.Save(context);
            this.ColorTable.Save(context);
        }
    }
}
