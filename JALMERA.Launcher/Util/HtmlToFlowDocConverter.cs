/*
 * Turns an HTML string into a FlowDocument, both for WPF bindings and for direct calls from the
 * launcher windows. Convert builds XAML text with HtmlToXamlConverter and parses it with
 * XamlReader. When the result is a FlowDocument, it walks the whole logical tree and attaches a
 * navigation handler to every Hyperlink, so links open outside the app. Conversion works in one
 * direction only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace JALMERA.Launcher.Util
{
    public class HtmlToFlowDocConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var contentAsString = (string)value;
            var flowDoc = XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(contentAsString, true));
            if (flowDoc is FlowDocument doc)
            {
                SubscribeToAllHyperlinks(doc);
            }
            return flowDoc;
        }

        private void SubscribeToAllHyperlinks(FlowDocument flowDocument)
        {
            var hyperlinks = GetVisuals(flowDocument).OfType<Hyperlink>();
            foreach (var link in hyperlinks)
            {
                link.RequestNavigate += LinkRequestNavigate;
            }
        }

        /// <summary>
        /// Walks depth-first with each parent before its children: every logical child is yielded,
        /// followed by all its descendants, so Hyperlinks nested inside paragraphs and spans are
        /// found.
        /// </summary>
        private static IEnumerable<DependencyObject> GetVisuals(DependencyObject root)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var descendants in GetVisuals(child))
                    yield return descendants;
            }
        }

        /// <summary>
        /// Handles any hyperlink that needs to be opened in the default internet browser
        /// </summary>
        private void LinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the absolute URI through the shell and marks the event handled, so the
            // document does not try to navigate by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
