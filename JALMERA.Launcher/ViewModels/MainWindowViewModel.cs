/*
 * Backs the launcher window by exposing installed and remote version text, progress and error
 * state for binding, and it downloads and installs a program update. App sets Window, the channels
 * and the versions before showing the window, then reads the dialog result. The Close and Cancel
 * commands never touch the window directly; they raise events that MainWindow turns into a dialog
 * result of true or false. NextAnimation tells the view which transition to play between loading,
 * update, progress, success and error states.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using JALMERA.Launcher.Code;
using JALMERA.Launcher.Util;
using JALMERA.Launcher.Views;
using JALMERA.Logging;
using JALMERA.Server.Address;
using JALMERA.ServerApi.Client;
using JALMERA.ServerApi.Client.Util;
using JALMERA.ServerApi.Data;
using Prism.Commands;
using Prism.Mvvm;

namespace JALMERA.Launcher.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private Version _currentVersion;
        private UpdateVersion _remoteVersion;
        private NextAnimation _nextAnimation;
        private string _errorMessage;
        private int _progress;
        private bool _isProgressIndeterminate;
        private string _launcherUpdateUrl;
        /// <summary>
        /// Chooses the starting animation in DownloadAndStart and becomes Download once a download
        /// begins.
        /// </summary>
        private State _state;

        internal MainWindow Window { get; set; }

        public Version CurrentVersion
        {
            get => _currentVersion;
            internal set
            {
                SetProperty(ref _currentVersion, value);
                OnPropertyChanged(() => CurrentVersionDisplay);
            }
        }

        public string CurrentVersionDisplay
        {
            get
            {
                if (CurrentVersion == null)
                {
                    return "JALMERA is not installed";
                }
                // The channel shown for the installed version comes from the channel file, and
                // None is displayed as Unknown channel.
                var channel = CurrentUpdateChannel == UpdateChannels.None ? "Unknown channel" : CurrentUpdateChannel.ToString();
                return $"{CurrentVersion} ({channel})";
            }
        }

        public UpdateVersion RemoteVersion
        {
            get => _remoteVersion;
            internal set
            {
                SetProperty(ref _remoteVersion, value);
                OnRemoteVersionChanged();
                OnPropertyChanged(() => RemoteVersionDisplay);
            }
        }

        public string RemoteVersionDisplay
        {
            get
            {
                if (RemoteVersion == null)
                {
                    return "Unknown version";
                }

                return $"{RemoteVersion.ToVersion()} ({RemoteVersion.HighestChannel})";
            }
        }

        public NextAnimation NextAnimation
        {
            get => _nextAnimation;
            internal set => SetProperty(ref _nextAnimation, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            internal set => SetProperty(ref _errorMessage, value);
        }

        public int Progress
        {
            get => _progress;
            internal set
            {
                // Clamps the value to 0..100 so a rounding overshoot cannot push the bar out of
                // range; for example, 101 becomes 100 and -3 becomes 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 100)
                {
                    value = 100;
                }
                SetProperty(ref _progress, value);
            }
        }

        public bool IsProgressIndeterminate
        {
            get => _isProgressIndeterminate;
            internal set => SetProperty(ref _isProgressIndeterminate, value);
        }

        public event EventHandler CloseEvent;
        public event EventHandler CancelEvent;

        public ICommand CloseCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand UpdateCommand { get; }
        public ICommand ReleaseNotesCommand { get; }
        public ICommand LauncherUpdateCommand { get; }
        internal UpdateChannels CurrentUpdateChannel { get; set; }
        internal UpdateChannels RemoteUpdateChannel { get; set; }
        public string LauncherUpdateUrl
        {
            get => _launcherUpdateUrl;
            set => SetProperty(ref _launcherUpdateUrl, value);
        }

        public MainWindowViewModel()
        {
            CloseCommand = new DelegateCommand(Close);
            CancelCommand = new DelegateCommand(Cancel);
            DownloadCommand = new DelegateCommand(DownloadAndStart);
            UpdateCommand = new DelegateCommand(Update);
            ReleaseNotesCommand = new DelegateCommand(ReleaseNotes);
            LauncherUpdateCommand = new DelegateCommand(LauncherUpdate);
        }

        /// <summary>
        /// Renders release notes only when Window is already set and the notes contain
        /// non-whitespace text; otherwise the document keeps its previous content.
        /// </summary>
        private void OnRemoteVersionChanged()
        {
            if (Window != null && RemoteVersion != null && !string.IsNullOrWhiteSpace(RemoteVersion.ReleaseNotes))
            {
                var converter = new HtmlToFlowDocConverter();
                Window.doc.Document = (FlowDocument)converter.Convert(RemoteVersion.ReleaseNotes, typeof(FlowDocument), null, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void Close()
        {
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }

        private void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens LauncherUpdateUrl, then closes the window with a true dialog result.
        /// </summary>
        private void Update()
        {
            LauncherUpdate();
            Close();
        }

        private void ReleaseNotes()
        {
            if (RemoteVersion != null)
            {
                var window = new ReleaseNotesWindow(RemoteVersion);
                window.ShowDialog();
            }
        }

        private void LauncherUpdate()
        {
            Process.Start(LauncherUpdateUrl);
        }

        private async void DownloadAndStart()
        {
            // The animation starts from the loading state when _state is Required and from the
            // update-offer state otherwise.
            NextAnimation = _state == State.Required ? NextAnimation.LoadingToProgress : NextAnimation.PossibleToProgress;
            _state = State.Download;

            // The download goes to a random file name in the temp folder with a zip extension, and
            // the finally block deletes that file whatever the outcome.
            var temp = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), "zip");
            try
            {
                // Without a positive file size there is no total to divide by, so the bar stays
                // indeterminate and the ProgressChanged handler ignores updates.
                IsProgressIndeterminate = RemoteVersion.FileSizeBytes <= 0;
                Progress = 0;

                var progressUpdater = new ProgressUpdater();
                progressUpdater.ProgressChanged += (s, e) =>
                {
                    if (!IsProgressIndeterminate)
                    {
                        // Gives the percentage of bytes received against the expected size; for
                        // example, 2,500,000 of 10,000,000 bytes gives 25.
                        Progress = (int)Math.Round(100.0 * e.BytesReceived / RemoteVersion.FileSizeBytes);
                    }
                };
                var dlResult = await ApiClients.Updates.DownloadUpdateByVersionId(progressUpdater, temp, RemoteUpdateChannel, RemoteVersion.Id);
                if (!dlResult.Succeeded)
                {
                    ErrorMessage = dlResult.ErrorUserFriendly;
                    NextAnimation = NextAnimation.DownloadToError;
                    return;
                }

                Progress = 100;
                IsProgressIndeterminate = true;
                // The old installation is removed entirely before extraction, because
                // ZipFile.ExtractToDirectory fails when a target file already exists. If the
                // deletion throws, the error view is shown and nothing is extracted.
                if (Directory.Exists(App.BinFolder))
                {
                    try
                    {
                        Directory.Delete(App.BinFolder, true);
                    }
                    catch (Exception e)
                    {
                        ErrorMessage = "Failed to replace existing JALMERA installation. Make sure JALMERA is fully closed before trying again.";
                        LoggingModule.LogException(new Exception("Failed to replace existing JALMERA installation. " + e.Message), false);
                        NextAnimation = NextAnimation.DownloadToError;
                        return;
                    }
                }
                Directory.CreateDirectory(App.BinFolder);
                await Task.Run(() =>
                {
                    ZipFile.ExtractToDirectory(temp, App.BinFolder);
                });

                // The channel file lives inside the bin folder that was just replaced, so it must
                // be written after extraction; App reads it on the next start.
                File.WriteAllText(App.ChannelFile, ((int)RemoteUpdateChannel).ToString());
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                // Any failure during the download, extraction or channel write lands here, and the
                // raw exception message is shown to the user.
                ErrorMessage = e.Message;
                LoggingModule.LogException(new Exception("Failed to download JALMERA update. " + e.Message), false);
                NextAnimation = NextAnimation.DownloadToError;
                return;
            }
            finally
            {
                File.Delete(temp);
            }

            // Reached only when every step above succeeded; the success view then lets
            // CloseCommand return true to App, which launches the program.
            NextAnimation = NextAnimation.ProgressToSuccess;
        }
    }
}
