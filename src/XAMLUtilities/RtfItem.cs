/*
 * Models an RTF document as a tree of items, each writing itself to the current output of an
 * RtfContext. Groups write their control word and then their contents inside braces via
 * RtfHelpers. Colour and font changes resolve their parameter to an index in the document header's
 * tables, adding entries on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Media;

namespace AlviVik.XAMLUtilities
{
	public abstract class RtfItem
	{
		public abstract void Save(RtfContext context);
		/// <summary>
		/// Lets plain strings be placed directly into item lists as RtfText.
		/// </summary>
		public static implicit operator RtfItem(String s) { return new RtfText(s); }
	}

	public class RtfDestination<TItemType>:RtfItem, IRtfDestination where TItemType:RtfItem
	{
		public RtfDestination() { Items=new List<TItemType>(); }
		public List<TItemType> Items { get; private set; }

		public override void Save(RtfContext context)
		{
			foreach(TItemType item in Items)
			{
				item.Save(context);
			}
		}

		IList IRtfDestination.Items
		{
			get { return Items; }
		}
	}

	public class RtfDestination:RtfDestination<RtfItem>
	{
	}

	public class RtfBody:RtfDestination
	{
	}

	public class RtfColorDefinition:RtfItem
	{
		public int ID { get; set; }
		public Color? Color { get; set; }

		public override void Save(RtfContext context)
		{
			if(Color!=null)
			{
				Color color=Color.Value;
				RtfHelpers.WriteControlWord(context, "red", color.R);
				RtfHelpers.WriteControlWord(context, "green", color.G);
				RtfHelpers.WriteControlWord(context, "blue", color.B);
			}
			// A definition with no colour writes only the separator, leaving an empty table entry.
			context.Output.Write(";");
		}
	}
	
	public class RtfControlWord<TControlParameterType>:RtfItem
	{
		public RtfControlWord() { }
		public RtfControlWord(string controlWord, TControlParameterType controlParameter)
		{
			ControlWord=controlWord;
			ControlParameter=controlParameter;
		}
		public TControlParameterType ControlParameter { get; set; }
		public string ControlWord { get; set; }
		protected virtual string GetControlWord(RtfContext context) { return ControlWord; }
		public override void Save(RtfContext context)
		{
			RtfHelpers.WriteControlWord(context, ControlWord, GetFinalParameter(context));
		}
		protected virtual Object GetFinalParameter(RtfContext context) { return ControlParameter; }
	}

	public class RtfControlWord:RtfControlWord<Object>
	{
		public RtfControlWord() { }
		public RtfControlWord(string controlWord):this(controlWord, null) { }
		public RtfControlWord(string controlWord, object controlParameter):base(controlWord, controlParameter) { }
	}


	public class RtfGroup<TItemType>:RtfControlWord where TItemType:RtfItem
	{
		public RtfGroup() { Contents=new RtfDestination<TItemType>(); }
		public RtfGroup(string controlWord, object controlParameter):base(controlWord, controlParameter) { Contents=new RtfDestination<TItemType>(); }
		public RtfDestination<TItemType> Contents { get; set; }
		public List<TItemType> Items { get { return Contents.Items; } }
		public void Add(TItemType item) { Contents.Items.Add(item); }

		public override void Save(RtfContext context)
		{
			// The control word comes first inside the group, then the body, as in a group such as
			// the font table.
			RtfHelpers.WriteGroup(context, (a) =>
			{
				base.Save(context);
				SaveBody(context);
			});
		}
		protected virtual void SaveBody(RtfContext context)
		{
			Contents.Save(context);
		}
	}

	public class RtfColorTable:RtfGroup<RtfColorDefinition>
	{
		public RtfColorTable():base("colortbl", null) { }
		/// <summary>
		/// Returns the index of an existing entry with the same colour, or appends one. IDs equal
		/// the list position at insertion, so the first new colour gets 0, the next 1.
		/// </summary>
		public int FindColorDefinition(Color color)
		{
			RtfColorDefinition definition=Items.FirstOrDefault(cd => cd.Color==color);
			if(definition!=null) return definition.ID;
			else
			{
				definition=new RtfColorDefinition { ID=Items.Count, Color=color };
				Items.Add(definition);
				return definition.ID;
			}
		}
	}

	public class RtfContext
	{
		public RtfContext(RtfDocument document):this(document, new System.IO.StringWriter()) { }
		public RtfContext(RtfDocument document, System.IO.TextWriter output)
		{
			Document=document;
			OutputStack=new Stack<System.IO.TextWriter>();
			OutputStack.Push(output);
			Scopes=new Stack<RtfScope>();
		}
		/// <summary>
		/// The scope is popped in finally, so it is removed even when the action throws.
		/// </summary>
		public void EnterScope(RtfScope scope, Action action)
		{
			Scopes.Push(scope);
			try
			{
				action();
			}
			finally
			{
				Scopes.Pop();
			}
		}
		public bool InScope(RtfScope scope)
		{
			return Scopes.Any(s => s==scope);
		}
		public Stack<RtfScope> Scopes { get; private set; }
		public RtfDocument Document { get; private set; }
		public Stack<System.IO.TextWriter> OutputStack { get; private set; }
		/// <summary>
		/// Writes always go to the writer on top of the stack, which lets RtfDocument divert output
		/// temporarily.
		/// </summary>
		public System.IO.TextWriter Output { get { return OutputStack.Peek(); } }
	}

	public class RtfGroup:RtfGroup<RtfItem>
	{
		public RtfGroup() { }
		public RtfGroup(string controlWord, object controlParameter):base(controlWord, controlParameter) { }
	}

	public class RtfDocument:RtfGroup
	{
		public RtfDocument():base("rtf", 1) { Header=new RtfHeader(); }
		public RtfHeader Header { get; private set; }
		public RtfFontDefinition DefaultFont {
			get { return Header.FontTable.Items.FirstOrDefault(); }
			set { Header.FontTable.Items.PadAndInsert(0, value); }
		}

		/// <summary>
		/// The body is written to a side buffer first, because writing it fills the header's colour
		/// and font tables through FindColorDefinition and FindFontDefinition. Only after that can
		/// the complete header be written, followed by the buffered body text.
		/// </summary>
		protected override void SaveBody(RtfContext context)
		{
			System.IO.StringWriter writer=new System.IO.StringWriter();
			context.OutputStack.Push(writer);
			base.SaveBody(context);
			context.OutputStack.Pop();
			Header.Save(context);
			context.Output.Write(writer.ToString());
		}

		public override string ToString()
		{
			RtfContext context=new RtfContext(this);
			Save(context);

			// The context's base writer is the StringWriter made by the one-argument constructor,
			// so this returns the whole document text.
			return context.Output.ToString();
		}
	}

	public class RtfFontDefinition:RtfItem
	{
		public RtfFontDefinition() { }
		public RtfFontDefinition(RtfFontFamily family, string name)
		{
			Family=family;
			Name=name;
		}
		public RtfFontFamily Family { get; set; }
		public int ID { get; set; }
		public string Name { get; set; }

		public override void Save(RtfContext context)
		{
			RtfHelpers.WriteControlWord(context, "f", ID);
			// The family name, lower-cased (Roman gives "roman"), is written as the parameter of a
			// second "f" word.
			RtfHelpers.WriteControlWord(context, "f", Family.ToString().ToLowerInvariant());
			context.Output.Write(Name + ";");
		}
	}

	public class RtfFontTable:RtfGroup<RtfFontDefinition>
	{
		public RtfFontTable():base("fonttbl", null) { }
		/// <summary>
		/// Matches by font name only. A new font gets the next index and is always declared as
		/// Roman.
		/// </summary>
		public int FindFontDefinition(FontFamily family)
		{
			string fontName=family.ToString();
			RtfFontDefinition existing=Items.FirstOrDefault(fd => fd.Name==fontName);
			if(existing!=null)
				return existing.ID;
			else
			{
				existing=new RtfFontDefinition { ID=Items.Count, Family=RtfFontFamily.Roman, Name=fontName };
				Items.Add(existing);
				return existing.ID;
			}
		}
	}

	public class RtfChangeColor:RtfControlWord<Brush>
	{
		public RtfChangeColor(string controlWord, Brush color):base(controlWord, color) { }
		protected override object GetFinalParameter(RtfContext context)
		{
			SolidColorBrush brush=ControlParameter as SolidColorBrush;
			// Brushes that are not SolidColorBrush map to colour index 0.
			if(brush!=null) return context.Document.Header.ColorTable.FindColorDefinition(brush.Color);
			else return 0;
		}
	}
	public class RtfChangeFontColor:RtfChangeColor
	{
		public RtfChangeFontColor(Brush color):base("cf", color) { }
	}
	public class RtfChangeBackgroundColor:RtfChangeColor
	{
		public RtfChangeBackgroundColor(Brush color):base("highlight", color) { }
	}
	public class RtfChangeCellBackgroundColor:RtfChangeColor
	{
		public RtfChangeCellBackgroundColor(Brush color):base("clcbpat", color) { }
	}
	public class RtfChangeFont:RtfControlWord<FontFamily>
	{
		public RtfChangeFont(FontFamily family):base("f", family) { }
		protected override object GetFinalParameter(RtfContext context)
		{
			return context.Document.Header.FontTable.FindFontDefinition(ControlParameter);
		}
	}
	public class RtfChangeFontSize:RtfControlWord<double>
	{
		public RtfChangeFontSize(double size):base("fs", size) { }
		protected override object GetFinalParameter(RtfContext context)
		{
			// WPF sizes are in 1/96-inch units and RTF's fs counts half-points, so the factor is
			// 1.5. For example, 12 gives 18, which is 9 pt.
			return Math.Truncate(ControlParameter*1.5);
		}
	}
}
