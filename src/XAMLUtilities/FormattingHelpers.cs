using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Helpers to build the flow content of summaries, headers and exports
	/// </summary>
	public static class FormattingHelpers
	{
		/// <summary>
		/// The smallest valid <see cref="FlowDocument.LineHeight"/> (1/300 of a pixel): lines then take the height of their own content
		/// </summary>
		public const double MinDpiWidth = 1.0 / 300.0;

		// whether the blocks of a section are shown, see BindIsVisible
		static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(object), typeof(FormattingHelpers), new PropertyMetadata(true, (d, e) => UpdateBlocks(d)));

		// the blocks a section shows, see SetBlockContents
		static readonly DependencyProperty BlockContentsProperty = DependencyProperty.RegisterAttached("BlockContents", typeof(IEnumerable<Block>), typeof(FormattingHelpers), new PropertyMetadata(null));

		/// <summary>
		/// The name of the object as a bold header, following the changes of the name
		/// </summary>
		public static Inline GetHeader(ISupportInfo info)
		{
			var run = new Run();
			run.SetBinding(Run.TextProperty, new Binding("Name") { Source = info, Mode = BindingMode.OneWay });
			return new Bold(run);
		}

		/// <summary>
		/// A section holding the summary of the object, the object being its data context
		/// </summary>
		public static Block GetSummaryBlock(this ICreateSummary summary, SummaryOptions options)
		{
			var section = new Section { DataContext = summary };
			var host = summary as IInitializeTextHost;
			if (host != null)
				section = host.InitializeHost(section, options);
			section.SetBlockContents(summary.CreateSummary(options));
			return section;
		}

		/// <summary>
		/// Shows the blocks of the section only while the value at the path is neither null, false nor 0; a null source
		/// means the element's data context
		/// </summary>
		public static void BindIsVisible(this TextElement element, object source, string path)
		{
			var binding = new Binding(path) { Mode = BindingMode.OneWay };
			if (source != null)
				binding.Source = source;
			element.SetBinding(IsVisibleProperty, binding);
		}

		/// <summary>
		/// Keeps the blocks of the section the same as the non-null blocks of the list, following its changes when it is observable
		/// </summary>
		public static void SetBlockContents(this Section section, IEnumerable<Block> blocks)
		{
			section.SetValue(BlockContentsProperty, blocks);
			var observable = blocks as INotifyCollectionChanged;
			if (observable != null)
				observable.CollectionChanged += (sender, e) => UpdateBlocks(section);
			UpdateBlocks(section);
		}

		static void UpdateBlocks(DependencyObject element)
		{
			var section = element as Section;
			var blocks = section == null ? null : (IEnumerable<Block>)section.GetValue(BlockContentsProperty);
			if (blocks == null)
				return;

			var visible = section.GetValue(IsVisibleProperty);
			section.Blocks.Clear();
			if (visible != null && !false.Equals(visible) && !0.Equals(visible))
				section.Blocks.AddRange(blocks.Where(block => block != null).ToArray());
		}

		/// <summary>
		/// The entries, with a new separator between each two of them; null when there is no entry
		/// </summary>
		public static Inline JoinEntries(Func<Inline> separator, params Inline[] entries)
		{
			var shown = entries.Where(entry => entry != null).ToArray();
			if (shown.Length == 0)
				return null;

			var span = new Span();
			foreach (var entry in shown)
			{
				if (span.Inlines.Count > 0)
					span.Inlines.Add(separator());
				span.Inlines.Add(entry);
			}
			return span;
		}

		/// <summary>
		/// The content after its bold header ("Header: content"); null when there is no content
		/// </summary>
		public static Inline Header(string header, Inline content)
		{
			if (content == null)
				return null;

			var span = new Span(new Bold(ToRun(header + ": ")));
			span.Inlines.Add(content);
			return span;
		}

		/// <summary>
		/// The lines, one under the other; null when there is no line
		/// </summary>
		public static Inline JoinLines(this Inline[] lines)
		{
			return JoinEntries(() => new LineBreak(), lines);
		}

		/// <summary>
		/// The text as a run
		/// </summary>
		public static Run ToRun(this string text)
		{
			return new Run(text);
		}
	}
}
