/*
 * Shows the release notes of one UpdateVersion in a separate window, converting their HTML into
 * the FlowDocument of the doc viewer so that links open in the browser.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JALMERA.Launcher.Util;
using JALMERA.MetroWindows;
using JALMERA.ServerApi.Data;

namespace JALMERA.Launcher.Views
{
    /// <summary>
    /// Interaction logic for ReleaseNotesWIndow.xaml
    /// </summary>
    public partial class ReleaseNotesWindow : WindowBase
    {
        public ReleaseNotesWindow(UpdateVersion version)
        {
            InitializeComponent();
            var converter = new HtmlToFlowDocConverter();
            doc.Document = (FlowDocument)converter.Convert(version.ReleaseNotes, typeof(FlowDocument), null, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
