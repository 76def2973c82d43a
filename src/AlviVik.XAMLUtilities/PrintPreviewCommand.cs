using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps;

namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Command for printing up to single letter sized documents.
    /// </summary>
    public class PrintPreviewCommand : CommandBase<object, IHaveState>
    {
        /// <summary>
        /// Key for printer icon.
        /// </summary>
        public static ResourceKey PrintPreviewIconKey;

        static PrintPreviewCommand()
        {
            PrintPreviewIconKey = new ComponentResourceKey(typeof(PrintPreviewCommand), 0);
            // Registers listeners for the owner's CurrentState and Model properties, which match
            // the two Owner_…Changed handlers below.
            OwnerProperty.AddPropertyStores(typeof(PrintPreviewCommand), new ListenForPropertyChangedAttribute("CurrentState"), new ListenForPropertyChangedAttribute("Model"));

        }

        public PrintPreviewCommand()
        {
            Icon = new IconView(PrintPreviewIconKey);
            Name = Description = "Print";
        }

        /// <summary>
        /// CanExecute depends on CurrentState through GetObjectToPrint, so a change must re-query
        /// it.
        /// </summary>
        protected void Owner_CurrentStateChanged()
        {
            FireCanExecuteChanged();
        }

        protected void Owner_ModelChanged()
        {
            FireCanExecuteChanged();
        }



        protected override void ExecuteOverride(object parameter)
        {

            // Saved so it can be restored after the print dialog returns; it is restored only when
            // printing goes ahead.
            string oldDir = Environment.CurrentDirectory;

            object obj = GetObjectToPrint(parameter);

            PrintDocumentImageableArea area = null;
            // Shows the print dialog; a null writer or area means nothing is printed.
            XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(obj.GetName(), ref area);
            if (writer != null && area != null)
            {
                Environment.CurrentDirectory = oldDir;//Reset Current Directory before writing anything
                int indent = 25;
                // Each margin is the unprintable border, but at least 25. Example: origin 12,
                // extent 792 and media width 816 give left max(12,25)=25 and right
                // max(816-804,25)=25.
                Thickness printMargin = new Thickness(Math.Max(area.OriginWidth, indent),
                            Math.Max(area.OriginHeight, indent),
                            Math.Max(area.MediaSizeWidth - (area.OriginWidth + area.ExtentWidth), indent),
                            Math.Max(area.MediaSizeHeight - (area.OriginHeight + area.ExtentHeight), indent));
                if (obj is ICreateSummary summary)
                {
                    FlowDocument document = ObjectExport.GetExportDocument(summary, new SummaryOptions(SummaryMode.Export));
                    DocumentPaginator paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
                    // Pages take the printable extent, with the margins applied as padding inside
                    // it.
                    paginator.PageSize = new Size(area.ExtentWidth,area.ExtentHeight);
                    document.PagePadding = printMargin;
                    document.ColumnGap = 20;
                    writer.Write(paginator);
                }
                else
                {
                    //Show a pretty standalone visual thing
                    ContentPresenter presenter = BuildStandaloneVisual(obj);
                    DockPanel panel = new DockPanel();
                    TextBlock copyRight = new TextBlock { FontSize = 8, Text = ObjectExport.CopyrightText, TextWrapping = TextWrapping.Wrap };
                    DockPanel.SetDock(copyRight, Dock.Bottom);
                    panel.Children.Add(copyRight);
                    panel.Children.Add(presenter);
                    // Without a measure and arrange pass the panel has no layout, and its
                    // templates do not finish instantiating before it is written.
                    PrepareStandaloneVisual(panel, area.ExtentWidth, area.ExtentHeight);
                    writer.Write(panel);
                }
            }
        }

        protected override bool CanExecuteOverride(object parameter)
        {
            return GetObjectToPrint(parameter) != null;
        }

        /// <summary>
        /// Lookup order is parameter, then the owner's Model (for IWrapperViewModel owners), then
        /// CurrentState. It returns null when none is available, which disables the command.
        /// </summary>
        private object GetObjectToPrint(object parameter)
        {
            if (parameter != null)
                return parameter;

            object obj = null;
            if (Owner is IWrapperViewModel viewModel)
                obj = viewModel.Model;
            if (obj == null && Owner != null)
                obj = Owner.CurrentState;


            return obj;
        }

        /// <summary>
        /// The content template is chosen from SummaryTemplates.xaml, resolved as a relative URI.
        /// </summary>
        public static ContentPresenter BuildStandaloneVisual(Object obj)
        {
            return new ContentPresenter()
            {
                ContentTemplateSelector = new DictionaryTemplateSelector()
                {
                    Source = new Uri("SummaryTemplates.xaml", UriKind.Relative)
                },
                Content = obj
            };
        }
        public static void PrepareStandaloneVisual(FrameworkElement element, double width, double height)
        {
            //Need to pass it through some constructor like this to get the templates to finish instantiating and showing
            element.Margin = new Thickness(24);
            element.Measure(new Size(width, height));
            // Arranged at its desired size from the origin, so content larger than the given size
            // is not shrunk.
            element.Arrange(new Rect(0, 0, element.DesiredSize.Width, element.DesiredSize.Height));
        }
    }
}
