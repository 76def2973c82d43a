/*
 * Shows an RTF string in the templated FlowDocumentScrollViewer and opens clicked hyperlinks
 * through the shell. Loading runs both when Rtf changes and when the template is applied, since
 * either may happen first. Each load replaces the viewer's document with a freshly parsed one.
 */
namespace AlviVik.XAMLUtilities {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Resources;
    using System.Windows.Controls.Primitives;

    [TemplatePart(Name="PART_DocumentViewer",Type=typeof(FlowDocumentScrollViewer))]
    public class RtfDisplay : Control {
        static RtfDisplay() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RtfDisplay),new FrameworkPropertyMetadata(typeof(RtfDisplay)));
            // A class handler sees Hyperlink clicks bubbling up from any document this control
            // shows, so links need no wiring of their own.
            EventManager.RegisterClassHandler(typeof(RtfDisplay),Hyperlink.ClickEvent,new RoutedEventHandler(Hyperlink_Click));
        }

        #region Rtf

        public string Rtf {
            get { return (string)GetValue(RtfProperty); }
            set { SetValue(RtfProperty, value); }
        }

        public static readonly DependencyProperty RtfProperty = DependencyProperty.Register("Rtf", typeof(string), typeof(RtfDisplay), new UIPropertyMetadata(null, RtfChanged));

        static void RtfChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ((RtfDisplay)sender).LoadSource();
        }

        #endregion

        FlowDocumentScrollViewer viewer;

        static void Hyperlink_Click(object sender, RoutedEventArgs e) {
            var hyperlink = e.OriginalSource as Hyperlink;
            if (hyperlink != null && hyperlink.NavigateUri != null) {
                Process.Start(new ProcessStartInfo(hyperlink.NavigateUri.ToString()) { UseShellExecute = true });
            }
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            viewer = Template.FindName("PART_DocumentViewer", this) as FlowDocumentScrollViewer;
            LoadSource();
        }

        void LoadSource() {
            // Nothing loads until the template part exists and Rtf is non-null; OnApplyTemplate
            // tries again once the part is found.
            if (viewer == null || Rtf == null)
                return;

            var flow = new FlowDocument();
            // The string is encoded as UTF-8 bytes and parsed as RTF into the whole range of the
            // new document.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Rtf))) {
                var textRange = new TextRange(flow.ContentStart, flow.ContentEnd);
                textRange.Load(stream, DataFormats.Rtf);
            }
            viewer.Document = flow;
        }
    }
}
