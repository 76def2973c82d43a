/*
 * Edits a rich-text value held as a XAML string and shown as a FlowDocument in a RichTextBox.
 * UpdateDocument parses Value and moves the parsed blocks into Document. UpdateValue serializes
 * Document back into Value, and the settingValue flag stops that write-back from reparsing the
 * text it just produced. A new hosting text box gets a freshly filled document, and editing
 * commands are pointed at that text box.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;

namespace AlviVik.XAMLUtilities
{
  public class RichTextEditField : ValueEditField
  {
    static RichTextEditField()
    {
      HostingTextBoxProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(RichTextEditField), "HostingTextBox");
      DocumentProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(RichTextEditField), "Document");
      EditingCommandsProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(RichTextEditField), "EditingCommands");
      ValueProperty.AddPropertyStores(typeof(RichTextEditField), new PropertyStorageAttribute[] { new DependentPropertyAttribute("Document") });
    }

    public RichTextEditField(INotifyPropertyChanged model, string propertyName)
        : base(model, propertyName)
    {
      TargetNullValue = string.Empty;
    }

    private WeakReference<RichTextBox> _HostingTextBox;
    public static PropertyUpdatePropertyData HostingTextBoxProperty;

    [CallOnChangedMethod]
    public WeakReference<RichTextBox> HostingTextBox
    {
      get { return HostingTextBoxProperty.GetPropertyValue(this, ref _HostingTextBox); }
      set { HostingTextBoxProperty.UpdatePropertyValue(this, ref _HostingTextBox, value); }
    }

    protected void OnHostingTextBoxChanged()
    {
      // Drops the current document so a new one is filled from Value for the new box, since WPF
      // lets a FlowDocument belong to only one RichTextBox.
      Document = null;
      UpdateDocument();
      if (HostingTextBox != null)
      {
        HostingTextBox.Target.Document = Document;
      }
    }

    private FlowDocument _Document;
    public static PropertyUpdatePropertyData DocumentProperty;

    [Lazy]
    [CallUpdateMethod]
    public FlowDocument Document
    {
      get { return DocumentProperty.GetPropertyValue(this, ref _Document); }
      set { DocumentProperty.UpdatePropertyValue(this, ref _Document, value); }
    }

    protected FlowDocument CreateDocument()
    {
      FlowDocument document = new FlowDocument();
      document.LineHeight = FormattingHelpers.MinDpiWidth;
      return document;
    }

    private ObservableList<CommandView> _EditingCommands;
    public static PropertyUpdatePropertyData EditingCommandsProperty;

    [Lazy]
    [OwnedList]
    public ObservableList<CommandView> EditingCommands
    {
      get { return EditingCommandsProperty.GetPropertyValue(this, ref _EditingCommands); }
      set { EditingCommandsProperty.UpdatePropertyValue(this, ref _EditingCommands, value); }
    }

    protected void AttachToEditingCommands(INotifyPropertyChanged item)
    {
      CommandView editCommand = item as CommandView;
      if (HostingTextBox != null)
      {
        // Routes the command to the hosting text box when one is set; a command added while no box
        // is set gets no target here.
        editCommand.CommandTarget = HostingTextBox.Target;
      }
    }

    private bool settingValue;

    protected void UpdateDocument()
    {
      // Skips parsing while UpdateValue is writing, which would otherwise rebuild Document from
      // its own serialized output.
      if (!settingValue)
      {
        string xaml = Value as string;
        if (xaml != null)
        {
          // The string must have a FlowDocument root; its blocks replace all of Document's blocks.
          FlowDocument document = XamlReader.Parse(xaml) as FlowDocument;
          Document.Blocks.Clear();
          // ToArray takes a snapshot of the parsed blocks before they are added to Document,
          // instead of enumerating the parsed document's collection during the transfer.
          Document.Blocks.AddRange(document.Blocks.ToArray());
        }
      }
    }

    public void UpdateValue()
    {
      settingValue = true;
      Value = XamlWriter.Save(Document);
      settingValue = false;
    }
  }
}
