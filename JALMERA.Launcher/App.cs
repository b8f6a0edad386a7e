/*
 * Decides at startup whether to run the installed program, offer a program update, or send the
 * user to a newer launcher, and then shuts the launcher down. OnStartup first asks the update API
 * for the newest launcher version. It then asks for the newest program version on the configured
 * channel and compares both with file versions read from disk and the channel number stored in the
 * bin folder. Any failed server query falls through to Launch, so the installed program still
 * starts offline. The update paths show MainWindow modally, and every path ends in
 * Current.Shutdown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using JALMERA.Connector;
using JALMERA.Launcher.Code;
using JALMERA.Launcher.Channels;
using JALMERA.Launcher.ViewModels;
using JALMERA.Launcher.Views;
using JALMERA.Logging;
using JALMERA.ServerApi.Client;
using JALMERA.ServerApi.Client.Util;
using JALMERA.ServerApi.Data;
using JALMERA.ServerApi.Data.Util;

namespace JALMERA.Launcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// All executable and data paths are built from the bin subfolder next to the launcher
        /// assembly, so the launcher and the files it installs must share that folder tree.
        /// </summary>
        private static readonly string CurrentLocation = Assembly.GetExecutingAssembly().Location;
        private static readonly string JalmeraExe = Path.Combine(Path.GetDirectoryName(CurrentLocation), "bin", "JALMERA.exe");
        private static readonly string EditorExe = Path.Combine(Path.GetDirectoryName(CurrentLocation), "bin", "JALMERA.ThemeEditor.exe");
        /// <summary>
        /// Holds the numeric UpdateChannels value of the installed build; MainWindowViewModel
        /// rewrites it after every extraction and OnStartup reads it back to detect a channel
        /// switch.
        /// </summary>
        internal static readonly string ChannelFile = Path.Combine(Path.GetDirectoryName(CurrentLocation), "bin", "channel.txt");
        internal static readonly string BinFolder = Path.Combine(Path.GetDirectoryName(CurrentLocation), "bin");

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Both handlers only log the exception and do not mark it handled, so the default
            // handling still runs afterwards.
            Current.Dispatcher.UnhandledException += (sender, args) => LoggingModule.LogException(args.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => LoggingModule.LogException(args.ExceptionObject as Exception);

            var launcherVersionResult = await ApiClients.Updates.GetLauncherVersion();
            // A failed launcher version check is logged without interrupting the user, and the
            // installed program is started as is.
            if (!launcherVersionResult.Succeeded)
            {
                LoggingModule.LogException(new Exception("Failed to obtain latest launcher version - ignored. " + launcherVersionResult.ErrorMessage), false);
                Launch(e);
                return;
            }

            var launcherVersion = launcherVersionResult.Data.ToVersion().FixVersion();
            var currentLauncherVersion = VersionUtil.VersionFromFileInfo(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location));
            // A newer launcher on the server takes priority over everything else: the window opens
            // straight into the launcher-update view with the download link, and afterwards the
            // program is neither updated nor started.
            if (launcherVersion > currentLauncherVersion)
            {
                var mainWindow = new MainWindow();
                var vm = mainWindow.ViewModel;
                vm.Window = mainWindow;
                vm.LauncherUpdateUrl = JALMERA.Server.Address.ApiUrls.GetWebsitePath(launcherVersionResult.Data.DownloadUrl);
                vm.NextAnimation = NextAnimation.LoadingToUpdate;
                mainWindow.ShowDialog();
                Close();
                return;
            }

            var channel = LauncherSettings.Instance.Channel;
            // A null result means the newest program version could not be determined, which is
            // treated like being offline: the installed copy is launched.
            var remoteVersion = await VersionChecker.GetNewestRemoteVersion(channel);
            if (remoteVersion == null)
            {
                LoggingModule.LogException(new Exception("Failed to obtain latest JALMERA version - ignored. " + launcherVersionResult.ErrorMessage), false);
                Launch(e);
                return;
            }

            // With no installed executable there is no file version or channel to compare, so
            // Update gets a null current version and None as the current channel.
            if (!File.Exists(JalmeraExe))
            {
                Update(remoteVersion, null, channel, UpdateChannels.None, e);
                return;
            }

            var currentVersion = VersionUtil.VersionFromFileInfo(FileVersionInfo.GetVersionInfo(JalmeraExe));
            // A missing or non-numeric channel file gives -1, and any number not defined in
            // UpdateChannels leaves currentChannel as None.
            var currentChannelNum = File.Exists(ChannelFile) && int.TryParse(File.ReadAllText(ChannelFile), out var channelNum) ? channelNum : -1;
            var currentChannel = UpdateChannels.None;
            if(Enum.IsDefined(typeof(UpdateChannels), currentChannelNum))
            {
                currentChannel = (UpdateChannels)currentChannelNum;
            }

            // Because && binds tighter than ||, an update is offered when the installed channel
            // differs from the configured one, whatever the version numbers. It is also offered
            // when the channel matches or is unknown and the remote version is strictly newer. For
            // example, installed 1.2.0 on the configured channel against remote 1.3.0 updates,
            // while 1.3.0 against 1.3.0 launches.
            if ((currentChannel == UpdateChannels.None || currentChannel == channel)
                && remoteVersion.ToVersion() > currentVersion
                || currentChannel != channel)
            {
                Update(remoteVersion, currentVersion, channel, currentChannel, e);
            }
            else
            {
                Launch(e);
            }
        }

        private static void Update(UpdateVersion version, Version currentVersion, UpdateChannels remoteChannel, UpdateChannels currentChannel, StartupEventArgs e)
        {
            // Running instances are killed first so that the later deletion of the bin folder is
            // not blocked by files they hold open.
            CloseApp();
            var mainWindow = new MainWindow();
            var vm = mainWindow.ViewModel;
            // Window must be assigned before RemoteVersion, because the RemoteVersion setter
            // renders the release notes into the window and skips that step while Window is null.
            vm.Window = mainWindow;
            vm.RemoteUpdateChannel = remoteChannel;
            vm.CurrentUpdateChannel = currentChannel;
            vm.RemoteVersion = version;
            vm.CurrentVersion = currentVersion;
            vm.NextAnimation = NextAnimation.LoadingToPossible;

            // ShowDialog returns true only after the view model raised CloseEvent; cancelling or
            // closing the window any other way skips file association and launch.
            if (mainWindow.ShowDialog() == true)
            {
                FileAssiciationUtil.AssociateFileExtensions();
                Launch(e);
            }
            Current.Shutdown();
        }

        private static void CloseApp()
        {
            foreach (var p in Process.GetProcesses())
            {
                // Process names are compared lowercased against two fixed names. Failures to kill
                // or wait, such as a process that has already exited, are swallowed so one process
                // cannot stop the update.
                if (p.ProcessName.ToLower() == "elvilio.in tv-overlay for iracing" || p.ProcessName.ToLower() == "jalmera")
                {
                    try
                    {
                        p.Kill();
                        // Waits at most 10 seconds per process for it to exit.
                        p.WaitForExit(10000);
                    }
                    catch { }
                }
            }
        }

        private static void Launch(StartupEventArgs e)
        {
            // Exactly one argument equal to ThemeEditor, compared case-sensitively, starts the
            // editor; any other argument list starts the main program.
            if (e.Args.Length == 1 && e.Args[0] == "ThemeEditor")
            {
                LaunchEditor();
            }
            else
            {
                LaunchJalmera();
            }

            Current.Shutdown();
        }

        private static void LaunchJalmera()
        {
            // A missing executable does nothing here; the caller still shuts the launcher down
            // afterwards.
            if (!File.Exists(JalmeraExe))
            {
                return;
            }

            var currentProcess = Process.GetCurrentProcess();
            // If another JALMERA process is already running, its main window is brought to the
            // front instead of starting a second instance. The id check excludes this process, and
            // only the first other match is used.
            foreach (var p in Process.GetProcessesByName("JALMERA"))
            {
                if (currentProcess.Id != p.Id)
                {
                    SwitchToThisWindow(p.MainWindowHandle, true);
                    Close();
                    return;
                }
            }
            Launch(JalmeraExe);
            Close();
        }

        private static void LaunchEditor()
        {
            if (!File.Exists(EditorExe))
            {
                return;
            }

            var currentProcess = Process.GetCurrentProcess();
            foreach(var p in Process.GetProcessesByName("JALMERA.ThemeEditor"))
            {
                if(currentProcess.Id != p.Id)
                {
                    SwitchToThisWindow(p.MainWindowHandle, true);
                    Close();
                    return;
                }
            }
            Launch(EditorExe);
            Close();
        }

        [DllImport("user32.dll")]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Starts the file by name with its own folder as working directory, so the started program
        /// resolves relative files from the bin folder.
        /// </summary>
        private static void Launch(string path)
        {
            var exeProcess = new Process
            {
                StartInfo =
                {
                    FileName = Path.GetFileName(path),
                    WorkingDirectory = Path.GetDirectoryName(path)
                }
            };
            exeProcess.Start();
        }

        private static void Close() => Current.Shutdown();
    }
}
