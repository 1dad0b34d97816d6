/*
 * Shows read-only rich text set from either HTML or plain text. Setting HtmlText converts the HTML
 * to XAML and parses it into a flow document. It then hooks every hyperlink in that document to
 * open http and https addresses externally, and makes it the control's document. Setting Text
 * clears the current document's blocks and appends the plain text. Both properties write into the
 * same Document, so whichever was set last decides what shows.
 */
using HTMLConverter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformRichTextViewer : RichTextBox
    {
        public static readonly DependencyProperty HtmlTextProperty;
        public static readonly DependencyProperty TextProperty;
        static UniformRichTextViewer()
        {
            HtmlTextProperty = DependencyProperty.Register("HtmlText", typeof(string), typeof(UniformRichTextViewer), new PropertyMetadata(new PropertyChangedCallback(HtmlTextPropertyChanged)));
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(UniformRichTextViewer), new PropertyMetadata(new PropertyChangedCallback(TextPropertyChanged)));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRichTextViewer), new FrameworkPropertyMetadata(typeof(UniformRichTextViewer)));
        }

        public UniformRichTextViewer()
        {
            IsReadOnly = true;
        }

        public string HtmlText
        {
            get
            {
                return (string)GetValue(HtmlTextProperty);
            }
            set
            {
                SetValue(HtmlTextProperty, value);
            }
        }
        /// <summary>
        /// Starts an absolute http or https address as a process, and any other link does nothing.
        /// The event is marked handled in every case, so no other navigation runs.
        /// </summary>
        private static void HyperlinkNavigate(object sender, RequestNavigateEventArgs e)
        {
            var uri = e.Uri;
            if (uri != null && uri.IsAbsoluteUri &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
            e.Handled = true;
        }
        /// <summary>
        /// Walks the logical tree depth first, yielding each child before its own descendants.
        /// Children that are not dependency objects, such as plain strings, are skipped along with
        /// anything below them.
        /// </summary>
        private static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject root)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var c in GetVisualChildren(child))
                    yield return c;
            }
        }

        private static void HyperlinksSubscriptions(FlowDocument flowDocument)
        {
            if (flowDocument == null)
                return;

            foreach (var hyperlink in GetVisualChildren(flowDocument).OfType<Hyperlink>().ToList())
                hyperlink.RequestNavigate += HyperlinkNavigate;
        }

        private static void HtmlTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A null value is converted as an empty string. The cast gives null when the parsed
            // markup is not a flow document.
            var flowDocument = XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(
                (dependencyPropertyChangedEventArgs.NewValue ?? string.Empty).ToString(), true)) as FlowDocument;
            
            HyperlinksSubscriptions(flowDocument);
            
            ((UniformRichTextViewer)dependencyObject).Document = flowDocument;
        }
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        private static void TextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((RichTextBox)dependencyObject).Document.Blocks.Clear();
            var text = (dependencyPropertyChangedEventArgs.NewValue ?? string.Empty).ToString();
            // For the text "abc", the blocks are cleared and then Environment.NewLine followed by
            // "abc" is appended. A null or empty value leaves the document with no blocks.
            if (!string.IsNullOrEmpty(text))
                ((RichTextBox)dependencyObject).AppendText(System.Environment.NewLine + text);
        }
    }
}
