/*
 * Turns the view model's close and cancel events into a dialog result of true or false, closing
 * the window through the Dispatcher so that events raised from other threads still act on the UI
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JALMERA.Launcher.Util;
using JALMERA.Launcher.ViewModels;
using JALMERA.MetroWindows;

namespace JALMERA.Launcher.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
	public partial class MainWindow
	{
		internal MainWindowViewModel ViewModel => DataContext as MainWindowViewModel;

		public MainWindow()
		{
			InitializeComponent();
			// ViewModel comes from the DataContext set up by InitializeComponent, and these
			// subscriptions throw if it is null.
			ViewModel.CloseEvent += (sender, args) =>
			{
				Dispatcher.Invoke(() =>
				{
					DialogResult = true;
					Close();
				});
			};
			ViewModel.CancelEvent += (sender, args) =>
			{
				Dispatcher.Invoke(() =>
				{
					DialogResult = false;
					Close();
				});
			};
		}

		private void Min_Click(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}
	}
}
