/*
 * Registers Windows file associations under HKEY_CLASSES_ROOT for three extensions: two open with
 * JALMERA.exe and one with JALMERA.ThemeEditor.exe, both taken from a bin folder under the
 * application base directory. Each extension key points to a class key holding a description, a
 * default icon and open and edit commands. The user's Explorer UserChoice override is then removed
 * so the new class applies. The file also declares the P/Invoke methods that the connector modules
 * use for window switching and shell notification.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace JALMERA.Connector
{
	public static class FileAssiciationUtil
	{
        public static void AssociateFileExtensions()
		{
            var executable = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "JALMERA.exe");

            AssociateFileExtension(".atf", "JALMERA_Theme_File", executable, "JALMERA Theme File");
            AssociateFileExtension(".adt", "JALMERA_Dynamic_Theme", executable, "JALMERA Dynamic Theme");

            var editorExecutable = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "JALMERA.ThemeEditor.exe");

            AssociateFileExtension(".atvotheme", "JALMERA_ThemeEditor_Theme_File", editorExecutable, "JALMERA ThemeEditor Theme File");
		}

        #region Private members

		/// <summary>
		/// Each step returns early when a key cannot be created, leaving the later steps undone.
		/// </summary>
		private static void AssociateFileExtension(string extension, string keyName, string openWith, string fileDescription)
		{
			var extensionKey = Registry.ClassesRoot.CreateSubKey(extension);

		    if (extensionKey == null)
		    {
		        return;
		    }

		    extensionKey.SetValue("", keyName);

			var classKey = Registry.ClassesRoot.CreateSubKey(keyName);

		    if (classKey == null)
		    {
		        return;
		    }

		    classKey.SetValue("", fileDescription);
            
            var iconKey = classKey.CreateSubKey("DefaultIcon");

		    if (iconKey == null)
		    {
		        return;
		    }

		    // The icon value is the quoted executable path followed by ",0", which selects its
		    // first icon resource.
		    iconKey.SetValue("", "\"" + openWith + "\",0");
            
            var shellKey = classKey.CreateSubKey("Shell");

		    if (shellKey == null)
		    {
		        return;
		    }

		    // Edit and open run the same command line; the shell replaces %1 with the clicked
		    // file's path, and the quotes keep paths with spaces intact.
		    shellKey.CreateSubKey("edit")?.CreateSubKey("command")?.SetValue("", "\"" + openWith + "\" \"%1\"");
			shellKey.CreateSubKey("open")?.CreateSubKey("command")?.SetValue("", "\"" + openWith + "\" \"%1\"");

		    extensionKey.Close();
		    classKey.Close();
		    shellKey.Close();

            var fileExtsKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + extension, true);

		    // When the user has no FileExts entry for this extension, the method returns here and
		    // the shell notification below is not sent.
		    if (fileExtsKey == null)
		    {
		        return;
		    }

		    // Passing false means a missing UserChoice key throws nothing; removing it drops the
		    // user's earlier choice so Explorer falls back to the class set above.
		    fileExtsKey.DeleteSubKey("UserChoice", false);
		    fileExtsKey.Close();

			// Notify the shell about the association e.g. update the icon
			NativeMethods.SHChangeNotify(134217728u, 0u, IntPtr.Zero, IntPtr.Zero);
		}

		#endregion
	}

	internal static class NativeMethods
	{
		/// <summary>
		/// Brings the given window to the foreground; both connector modules use it to focus an
		/// instance that is already running.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")]
		public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

		[DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
	}
}
