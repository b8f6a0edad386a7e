/*
 * Prism module that, once initialized, adds an "Editor" menu item. Its command either focuses a
 * running JALMERA.ThemeEditor process or starts the editor from the application base directory.
 * The command is enabled only while that executable exists there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

using JALMERA.Contracts;
using Prism.Commands;
using Prism.Modularity;

namespace JALMERA.Connector
{
	[Module(ModuleName = "JALMERA.JalmeraToEdtor")]
	public sealed class JalmeraToEditorModule : IModule
	{
		private static readonly string EditorPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JALMERA.ThemeEditor.exe");

		#region Fields

		private readonly ICommand _openEditorCommand;
		private readonly IApplicationMenuRegistry _menuRegistry;

		#endregion

		#region Ctors
		
		public JalmeraToEditorModule(IApplicationMenuRegistry menuRegistry)
		{
			_menuRegistry = menuRegistry;
			_openEditorCommand = new DelegateCommand(OnOpenEditor, CanOpenEditor);
		}

		#endregion
		
		#region IModule members
		
		public void Initialize()
		{
			_menuRegistry.RegisterMenuItem("Editor", _openEditorCommand);
		}

		#endregion

		#region Private members

		private static bool CanOpenEditor()
		{
			return File.Exists(EditorPath);
		}

		/// <summary>
		/// Only the first JALMERA.ThemeEditor process other than this one is switched to; the
		/// AppStarting cursor stays until the finally block resets it, even if Process.Start
		/// throws.
		/// </summary>
		private static void OnOpenEditor()
		{
			try
			{
				Mouse.OverrideCursor = Cursors.AppStarting;

				var currentProcess = Process.GetCurrentProcess();

				foreach (var process in Process.GetProcessesByName("JALMERA.ThemeEditor"))
				{
					if (currentProcess.Id == process.Id)
					{
						continue;
					}

					NativeMethods.SwitchToThisWindow(process.MainWindowHandle, true);
					return;
				}

				Process.Start(EditorPath);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		#endregion
	}
}
