/*
 * Writes RTF syntax to the context's output. WriteGroup wraps whatever the action writes in
 * braces; WriteControlWord writes a backslash, the word, the parameter and a delimiting space,
 * e.g. \deff0 , writes nothing for a null word, and writes only the word for a null parameter.
 */
namespace AlviVik.XAMLUtilities
{
    public static class RtfHelpers
    {
        public static void WriteGroup(this RtfContext context, System.Action<RtfContext> action) {
            context.Output.Write("{");
            action(context);
            context.Output.Write("}");
        }

        public static void WriteControlWord(this RtfContext context, string controlWord, object controlParameter) {
            if (controlWord != null) {
                context.Output.Write(string.Format(@"\{0}{1} ", controlWord, controlParameter));
            }
        }
    }
}
