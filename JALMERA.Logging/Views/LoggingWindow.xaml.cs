/*
 * A modal error dialog that shows the exception message and, when a crash file exists, a link that
 * opens Explorer with that file selected. Show builds the window, sets its owner, text, link and
 * buttons, and then blocks until the window closes. SetButtons chooses which buttons are visible,
 * and every button simply closes the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using MahApps.Metro.Controls;

namespace JALMERA.Logging.Views;

public partial class LoggingWindow : MetroWindow
{
    public LoggingWindow()
    {
        InitializeComponent();
    }

    public static void Show(string message, string path)
    {
        // new Uri(path) needs an absolute path, and Logger always builds its paths from an
        // absolute folder.
        var w = new LoggingWindow
        {
            LblText = { Text = message },
            Hyperlink = { NavigateUri = string.IsNullOrEmpty(path) ? null : new Uri(path) }
        };

        // Setting the owner can throw, for example when there is no current application. The
        // dialog then opens without an owner rather than failing.
        try
        {
            w.Owner = Application.Current.MainWindow;
        }
        catch
        {
            /**/
        }

        if (!string.IsNullOrEmpty(path))
        {
            // The link text is the crash file's path itself.
            w.Hyperlink.Inlines.Add(path);
            w.Hyperlink.RequestNavigate += (s, e) =>
            {
                // The /select switch opens the containing folder with the file highlighted. The
                // quotes keep paths with spaces, such as the crash file names, together as one
                // argument. Setting Handled stops the default navigation to the Uri.
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
                e.Handled = true;
            };
        }
        else
        {
            // With no file, the link's text is cleared, so there is nothing to click.
            w.Hyperlink.Inlines.Clear();
        }

        // Show only ever asks for a single OK button.
        w.SetButtons(MessageBoxButton.OK);

        // The caller is blocked here until one of the buttons closes the window.
        w.ShowDialog();
    }

    private void SetButtons(MessageBoxButton button)
    {
        switch (button)
        {
            case MessageBoxButton.OK:
                BtnOk.Visibility = Visibility.Visible;
                BtnCancel.Visibility = Visibility.Collapsed;
                BtnYes.Visibility = Visibility.Collapsed;
                BtnNo.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.OKCancel:
                BtnOk.Visibility = Visibility.Visible;
                BtnCancel.Visibility = Visibility.Visible;
                BtnYes.Visibility = Visibility.Collapsed;
                BtnNo.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.YesNo:
                BtnOk.Visibility = Visibility.Collapsed;
                BtnCancel.Visibility = Visibility.Collapsed;
                BtnYes.Visibility = Visibility.Visible;
                BtnNo.Visibility = Visibility.Visible;
                break;
            case MessageBoxButton.YesNoCancel:
                BtnOk.Visibility = Visibility.Collapsed;
                BtnCancel.Visibility = Visibility.Visible;
                BtnYes.Visibility = Visibility.Visible;
                BtnNo.Visibility = Visibility.Visible;
                break;
            default:
                // An undefined MessageBoxButton value throws instead of leaving the buttons
                // unchanged.
                throw new ArgumentOutOfRangeException(nameof(button), button, null);
        }
    }

    private void BtnYes_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void BtnNo_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void BtnOK_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
