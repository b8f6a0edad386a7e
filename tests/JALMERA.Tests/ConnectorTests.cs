/*
 * Checks two parts of JALMERA.Connector. The first test checks that the file-association helper
 * leaves the three theme extensions and two open commands in the machine's classes root. The
 * second checks that the module gives the application menu an item named Editor. A small recording
 * registry takes the place of the host program's menu, so the test can read back the name and
 * command handed in.
 */
using System;
using System.IO;
using System.Windows.Input;
using JALMERA.Connector;
using JALMERA.Contracts;
using Microsoft.Win32;
using Xunit;

namespace JALMERA.Tests
{
    public class ConnectorTests
    {
        [Fact]
        public void AssociateFileExtensionsRegistersTheThemeClassesWithTheirOpenCommands()
        {
            // The assertions read the real Registry.ClassesRoot of the machine that runs the test,
            // not a copy.
            FileAssiciationUtil.AssociateFileExtensions();

            var bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
            Assert.Equal("JALMERA_Theme_File", Registry.ClassesRoot.OpenSubKey(".atf").GetValue(""));
            Assert.Equal("JALMERA_Dynamic_Theme", Registry.ClassesRoot.OpenSubKey(".adt").GetValue(""));
            Assert.Equal("JALMERA_ThemeEditor_Theme_File", Registry.ClassesRoot.OpenSubKey(".atvotheme").GetValue(""));
            // The expected command is the quoted exe path in a bin folder under the test's base
            // folder, followed by a quoted %1 for the opened file.
            Assert.Equal("\"" + Path.Combine(bin, "JALMERA.exe") + "\" \"%1\"",
                Registry.ClassesRoot.OpenSubKey(@"JALMERA_Theme_File\Shell\open\command").GetValue(""));
            Assert.Equal("\"" + Path.Combine(bin, "JALMERA.ThemeEditor.exe") + "\" \"%1\"",
                Registry.ClassesRoot.OpenSubKey(@"JALMERA_ThemeEditor_Theme_File\Shell\open\command").GetValue(""));
        }

        [Fact]
        public void JalmeraToEditorModuleRegistersAnEditorItemThatNeedsTheEditorBesideIt()
        {
            var registry = new MenuRegistry();

            new JalmeraToEditorModule(registry).Initialize();

            Assert.Equal("Editor", registry.Name);
            Assert.False(registry.Command.CanExecute(null));
        }

        /// <summary>
        /// Keeps only the last name and command registered, so a second registration would hide the
        /// first.
        /// </summary>
        private sealed class MenuRegistry : IApplicationMenuRegistry
        {
            public string Name { get; private set; }

            public ICommand Command { get; private set; }

            public void RegisterMenuItem(string name, ICommand command)
            {
                Name = name;
                Command = command;
            }
        }
    }
}
