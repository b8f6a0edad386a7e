using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

using Prism.Commands;

namespace JALMERA.Connector
{
	/// <summary>
	/// Static counterpart of JalmeraToEditorModule for the editor side; it exposes a command rather
	/// than registering a menu item.
	/// </summary>
	public static class EditorToJalmeraModule
	{
		private static readonly string JalmeraPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JALMERA.exe");
		
		#region Properties

		public static ICommand OpenJalmeraCommand { get; }

		#endregion

		#region Ctors

		static EditorToJalmeraModule()
		{
			OpenJalmeraCommand = new DelegateCommand(OnOpenJalmera, CanOpenJalmera);
		}

		#endregion

		#region Private members

		private static bool CanOpenJalmera()
		{
			return File.Exists(JalmeraPath);
		}

		private static void OnOpenJalmera()
		{
			try
			{
				Mouse.OverrideCursor = Cursors.AppStarting;

				var currentProcess = Process.GetCurrentProcess();

				// Matches by process name, so any process called "JALMERA" counts, wherever it was
				// started from.
				foreach (var process in Process.GetProcessesByName("JALMERA"))
				{
					if (currentProcess.Id == process.Id)
					{
						continue;
					}

					NativeMethods.SwitchToThisWindow(process.MainWindowHandle, true);
					return;
				}

				// Only reached when no other JALMERA process exists; starts the copy beside this
				// executable.
				Process.Start(JalmeraPath);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		#endregion
	}
}
