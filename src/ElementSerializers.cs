/*
 * Turns a WPF flow document tree into HTML written to context.Body and, in parallel, into RTF
 * items added at context.RtfInsertionPoint. ContentElementSerializer.Serialize is a template
 * method that every subclass here reuses except LineBreak. It skips empty elements and decides
 * whether a tag is needed. If one is, it opens the tag and an RTF group. It then writes attributes
 * and style and lets SerializeBody recurse into children through TextSerialization.Serialize, and
 * finally closes the tag and the group. Subclasses mostly choose the tag name, the emptiness test
 * and the body, while TextElementSerializer keeps a stack of background brushes in the context for
 * table cells to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    // Defines which tags certain elements generate, as well as elements that
    // require special handling.
    #region Textual Serializers
    public partial class ContentElementSerializer<TElementType> : BaseTextSerializer<TElementType> where TElementType : FrameworkContentElement
    {
        private static IEnumerable<LocalValueEntry> GetLocalValues(TElementType element)
        {
            LocalValueEnumerator localValueEnumerator = element.GetLocalValueEnumerator();
            while (localValueEnumerator.MoveNext())
                yield return localValueEnumerator.Current;
        }

        /// <summary>
        /// By default an element always has content; a subclass returns true to make Serialize
        /// write nothing at all for that element, neither HTML nor RTF.
        /// </summary>
        protected virtual bool IsEmpty(TElementType obj)
        {
            return false;
        }

        /// <summary>
        /// A tag is required at the root (no logical parent) or when the parent is neither the
        /// element's type nor derived from it. For example, a Span inside a Span or inside a Bold
        /// needs no tag of its own, while a Bold inside a plain Span does.
        /// </summary>
        protected virtual bool CheckRequireTag(TElementType obj)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(obj);

            return parent == null || !obj.GetType().IsAssignableFrom(parent.GetType());
        }

        public override void Serialize(TElementType obj, TextSerializerContext context)
        {
            // Gathered once and used both to decide whether a tag is needed and to write the
            // attributes.
            IEnumerable<KeyValuePair<ITextAttributeHandler, Object>> serializableProperties =
                GetSerializableProperties(obj, context);

            if (IsEmpty(obj))
                return;

            // An element gets a tag only if it has something to carry: serializable properties, a
            // required tag, or a style the context can reference. Otherwise its children go
            // straight into the enclosing element, so a Run with no properties becomes bare text.
            string tagName = serializableProperties.Any() || CheckRequireTag(obj) || context.GetStyleReference(obj.Style) != null ?
                GetTagName(obj, context) : null;

            if (tagName != null)
            {
                context.Body.WriteStartElement(GetTagName(obj, context));

                // The RTF group is opened only together with a tag and matched by the Pop below,
                // so RTF items added while writing attributes and body fall inside this element's
                // group.
                context.PushRtfGroup();
            }

            // Runs before any content is written, because attributes can only be added while the
            // start tag is still open. An untagged element reaches this point with no properties,
            // so nothing is written for it.
            SerializeAttributes(obj, context, serializableProperties);

            SerializeStyle(obj, context);

            // Writing an empty string ends the start tag, so the element closes with a full end
            // tag even when the body adds nothing.
            context.Body.WriteString("");

            SerializeBody(obj, context);

            if (tagName != null)
            {
                context.Body.WriteEndElement();

                // Pops the group pushed above, after SerializeBody, so items such as a paragraph's
                // par word stay inside it.
                context.RtfInsertionStack.Pop();
            }
        }

        /// <summary>
        /// Adds a class attribute only when the context has a reference for the element's style; a
        /// style the context does not know is left out of the HTML.
        /// </summary>
        private void SerializeStyle(TElementType obj, TextSerializerContext context)
        {
            Style objStyle = obj.GetValue(FrameworkElement.StyleProperty) as Style;

            if (objStyle != null)
            {
                string styleReference = context.GetStyleReference(objStyle);

                if (styleReference != null)
                {
                    context.Body.WriteAttributeString("class", styleReference);
                }
            }
        }

        protected virtual void SerializeBody(TElementType obj, TextSerializerContext context)
        {
        }

        /// <summary>
        /// The base yields nothing; overrides such as TableTextSerializer's yield these base
        /// entries first and then add their own.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<ITextAttributeHandler, Object>> GetExtraProperties(TextSerializerContext context)
        {
            yield break;
        }

        /// <summary>
        /// Each entry pairs a handler with either a DependencyProperty, whose current value is read
        /// from the element, or a literal value that is used as it is.
        /// </summary>
        private void SerializeAttributes(TElementType obj, TextSerializerContext context,
            IEnumerable<KeyValuePair<ITextAttributeHandler, Object>> properties)
        {
            // Distinct drops repeated handler/value pairs. ApplyValue runs once per entry,
            // possibly adding RTF items, and its interim results are grouped by the handler's
            // AttributeType. Because GroupBy reads the whole sequence first, every ApplyValue call
            // finishes before any final value is written.
            foreach (var attributes
                in properties.Distinct().Select(data => new { data = data, property = data.Value as DependencyProperty })
                .Select(a => new { entry = a, interimValue = a.data.Key.ApplyValue(obj, context, a.property,
                    a.property != null ? obj.GetValue(a.property) : a.data.Value) })
                .GroupBy(a => a.entry.data.Key.AttributeType, a => new { data = a.entry.data, interimValue = a.interimValue }))
            {
                // The first handler of each group writes the result for all members of that group,
                // so handlers sharing an AttributeType must produce interim values of the same
                // type. For example, if cellpadding and cellspacing both occur, the first
                // SimpleTextAttributeHandler writes both attributes.
                attributes.First().data.Key.ApplyFinalValue(obj, context, attributes.Select(o => o.interimValue));
            }
        }

        protected virtual string GetTagName(TElementType obj, TextSerializerContext context)
        {
            // The fallback tag is the WPF type name, such as Paragraph; every subclass here
            // overrides it except LineBreak, which writes br itself.
            return obj.DependencyObjectType.Name;
        }
    }

    /// <summary>
    /// Writes a document as a div around its blocks. It derives from ContentElementSerializer
    /// directly, so no background brush is pushed at this level.
    /// </summary>
    public class FlowDocumentTextSerializer :
        ContentElementSerializer<FlowDocument>
    {
        protected override void SerializeBody(FlowDocument obj, TextSerializerContext context)
        {
            foreach (Block block in obj.Blocks)
            {
                TextSerialization.Serialize(block, context);
            }
        }

        protected override string GetTagName(FlowDocument obj, TextSerializerContext context)
        {
            return "div";
        }

        /// <summary>
        /// A document without blocks produces no output.
        /// </summary>
        protected override bool IsEmpty(FlowDocument obj)
        {
            return obj.Blocks.Count == 0;
        }
    }

    public abstract class TextElementSerializer<TElementType> :
        ContentElementSerializer<TElementType> where TElementType : System.Windows.Documents.TextElement
    {
        /// <summary>
        /// The brush is pushed before the base writes attributes and body and popped afterwards, so
        /// descendants, table cells in particular, see the nearest enclosing background on the
        /// stack.
        /// </summary>
        public override void Serialize(TElementType obj, TextSerializerContext context)
        {
            if (obj.Background != null)
                context.BackgroundColor.Push(obj.Background);

            base.Serialize(obj, context);

            if (obj.Background != null)
                context.BackgroundColor.Pop();
        }

        /// <summary>
        /// The element counts as empty when the text between ContentStart and ContentEnd is empty;
        /// for example, a Run with Text "" is skipped entirely.
        /// </summary>
        protected override bool IsEmpty(TElementType obj)
        {
            string text = new TextRange(obj.ContentStart, obj.ContentEnd).Text;

            return String.IsNullOrEmpty(text);
        }
    }

    public class SectionTextSerializer : TextElementSerializer<Section>
    {
        protected override void SerializeBody(Section obj, TextSerializerContext context)
        {
            foreach (Block block in obj.Blocks)
            {
                TextSerialization.Serialize(block, context);
            }
        }

        protected override string GetTagName(Section obj, TextSerializerContext context)
        {
            return "div";
        }

        /// <summary>
        /// Counts blocks rather than text, so a section is kept whenever it has any block, whatever
        /// the blocks contain.
        /// </summary>
        protected override bool IsEmpty(Section obj)
        {
            return obj.Blocks.Count == 0;
        }
    }

    // Signals a paragraph.
    public class ParagraphTextSerializer :
        TextElementSerializer<Paragraph>
    {
        /// <summary>
        /// Inlines are written first, then the RTF par word ends the paragraph. When the paragraph
        /// is tagged, par is added before Serialize pops the group, so it stays inside the
        /// paragraph's group.
        /// </summary>
        protected override void SerializeBody(Paragraph obj, TextSerializerContext context)
        {
            foreach (Inline inline in obj.Inlines)
            {
                TextSerialization.Serialize(inline, context);
            }

            context.RtfInsertionPoint.Items.Add(new RtfControlWord("par", null));
        }

        protected override string GetTagName(Paragraph obj, TextSerializerContext context)
        {
            return "div";
        }

        protected override bool IsEmpty(Paragraph obj)
        {
            // Counts inlines rather than text, so a paragraph holding only a LineBreak is still
            // written.
            return obj.Inlines.Count == 0;
        }
    }

    // Signals a line break within a paragraph.
    public class LineBreakTextSerializer :
        TextElementSerializer<LineBreak>
    {
        // An empty element: HTML reads an end tag </br> as a second line break.
        public override void Serialize(LineBreak obj, TextSerializerContext context)
        {
            context.Body.WriteStartElement("br");
            context.Body.WriteEndElement();

            // The RTF line word breaks the line inside the paragraph, unlike par. Because this
            // class replaces Serialize entirely, a line break gets no attributes, style or RTF
            // group.
            context.RtfInsertionPoint.Items.Add(new RtfControlWord("line", null));
        }
    }

    public class SpanTextSerializer :
        TextElementSerializer<Span>
    {
        protected override void SerializeBody(Span obj, TextSerializerContext context)
        {
            foreach (Inline inline in obj.Inlines)
            {
                TextSerialization.Serialize(inline, context);
            }
        }

        protected override string GetTagName(Span obj, TextSerializerContext context)
        {
            return "span";
        }

        protected override bool IsEmpty(Span obj)
        {
            // Any inline, even one without text, keeps the span.
            return obj.Inlines.Count == 0;
        }
    }

    public class BoldTextSerializer :
        SpanTextSerializer
    {
        /// <summary>
        /// Same body and emptiness test as Span; only the tag differs.
        /// </summary>
        protected override string GetTagName(Span obj, TextSerializerContext context)
        {
            return "b";
        }
    }

    public class RunTextSerializer :
        TextElementSerializer<Run>
    {
        protected override string GetTagName(Run obj, TextSerializerContext context)
        {
            return "span";
        }

        protected override void SerializeBody(Run obj, TextSerializerContext context)
        {
            // The text goes to both outputs: to the HTML writer and, as an RtfText item, to the
            // current RTF insertion point.
            context.Body.WriteString(obj.Text);

            context.RtfInsertionPoint.Items.Add(new RtfText(obj.Text));
        }

        /// <summary>
        /// Never forces a tag, so a Run without serializable properties or a referenced style is
        /// written as bare text inside its parent.
        /// </summary>
        protected override bool CheckRequireTag(Run obj)
        {
            return false;
        }
    }

    public class HyperlinkTextSerializer :
        SpanTextSerializer
    {
        protected override string GetTagName(Span obj, TextSerializerContext context)
        {
            return "a";
        }
    }

    public class TableTextSerializer : TextElementSerializer<Table>
    {
        /// <summary>
        /// Held in a field so the same handler instance is reused on each call, whereas the
        /// cellpadding handler below is created anew on every call.
        /// </summary>
        private CssAttributeHandler widthHandler = new CssAttributeHandler("width");

        protected override void SerializeBody(Table obj, TextSerializerContext context)
        {
            foreach (TableRowGroup rowGroup in obj.RowGroups)
            {
                TextSerialization.Serialize(rowGroup, context);
            }
        }

        /// <summary>
        /// Adds table defaults after the base entries. The font-size entry holds the property
        /// itself, so SerializeAttributes reads the table's current value; width and cellpadding
        /// carry the literals 100% and 0.
        /// </summary>
        protected override IEnumerable<KeyValuePair<ITextAttributeHandler, object>> GetExtraProperties(TextSerializerContext context)
        {
            foreach (KeyValuePair<ITextAttributeHandler, object> pair in base.GetExtraProperties(context))
                yield return pair;

            yield return new KeyValuePair<ITextAttributeHandler, object>(
                TextAttributeMapping.GetTextAttributeHandler(TextElement.FontSizeProperty),
                TextElement.FontSizeProperty);

            yield return new KeyValuePair<ITextAttributeHandler, object>(
                widthHandler,
                "100%");

            yield return new KeyValuePair<ITextAttributeHandler, object>(
                new SimpleTextAttributeHandler("cellpadding"),
                "0");
        }

        protected override string GetTagName(Table obj, TextSerializerContext context)
        {
            return "table";
        }
    }

    public class TableRowGroupTextSerializer : TextElementSerializer<TableRowGroup>
    {
        protected override void SerializeBody(TableRowGroup obj, TextSerializerContext context)
        {
            foreach (TableRow row in obj.Rows)
            {
                TextSerialization.Serialize(row, context);
            }
        }

        protected override string GetTagName(TableRowGroup obj, TextSerializerContext context)
        {
            return "tbody";
        }
    }

    public class TableRowTextSerializer : TextElementSerializer<TableRow>
    {
        protected override void SerializeBody(TableRow obj, TextSerializerContext context)
        {
            // In RTF each row is framed by trowd before its cells and row after them.
            context.RtfInsertionPoint.Items.Add(new RtfControlWord("trowd"));

            foreach (TableCell cell in obj.Cells)
            {
                TextSerialization.Serialize(cell, context);
            }

            context.RtfInsertionPoint.Items.Add(new RtfControlWord("row"));
        }

        protected override string GetTagName(TableRow obj, TextSerializerContext context)
        {
            return "tr";
        }
    }

    public class TableCellTextSerializer : TextElementSerializer<TableCell>
    {
        protected override void SerializeBody(TableCell obj, TextSerializerContext context)
        {
            // TextElementSerializer pushed this cell's own Background, if it has one, before
            // calling here. Peek therefore yields the cell's brush, or else the nearest brush of
            // the row, row group or table; with an empty stack no cell color is set.
            if (context.BackgroundColor.Count > 0)
                context.RtfInsertionPoint.Items.Add(new RtfChangeCellBackgroundColor(context.BackgroundColor.Peek()));

            foreach (Block block in obj.Blocks)
            {
                // intbl is added before every block so that each block is marked as table content;
                // the cell word after the loop ends the cell.
                context.RtfInsertionPoint.Items.Add(new RtfControlWord("intbl"));

                TextSerialization.Serialize(block, context);
            }

            context.RtfInsertionPoint.Items.Add(new RtfControlWord("cell"));
        }

        protected override string GetTagName(TableCell obj, TextSerializerContext context)
        {
            return "td";
        }
    }
    #endregion
}
