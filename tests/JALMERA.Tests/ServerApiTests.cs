/*
 * Drives the API clients end to end against the server that the shared Server collection fixture
 * starts, covering accounts and sessions, news and status, the theme store, licences, update
 * downloads and the version checker. The clients are reached through static ApiClients and
 * RestProvider, so login state and the token sit outside the test instance and carry across calls
 * within a test. The fixture is injected only so a test can read what the server stored. Expected
 * titles, versions and sizes depend on the data the server is given.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JALMERA.Launcher.Channels;
using JALMERA.ServerApi.Client;
using JALMERA.ServerApi.Client.Util;
using JALMERA.ServerApi.Data;
using Xunit;

namespace JALMERA.Tests
{
    /// <summary>
    /// Membership in the Server collection makes xUnit share one ServerFixture across these tests
    /// and run them one at a time, which matters because the clients' login state is static.
    /// </summary>
    [Collection("Server")]
    public class ServerApiTests
    {
        private readonly ServerFixture _fixture;

        public ServerApiTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task AccountRegistersLogsInWithMachineConfirmationKeepsItsSessionAndLogsOut()
        {
            var accounts = ApiClients.Accounts;
            Assert.True((await accounts.Register(Application.JalmeraId, "Ann Driver", "ann@example.test", "secret")).Succeeded);
            Assert.False((await accounts.Register(Application.JalmeraId, "Ann Again", "ann@example.test", "other")).Succeeded);

            // A correct password still fails until the machine is confirmed: the client keeps the
            // pending email in UserNotConfirmed and stays logged out.
            var login = await accounts.Login(Application.JalmeraId, "ann@example.test", "secret");
            Assert.False(login.Succeeded);
            Assert.Equal("ann@example.test", RestProvider.UserNotConfirmed.Email);
            Assert.False(RestProvider.IsLoggedIn);
            // An empty code is refused and the known code is accepted, and only that confirmation
            // logs the client in.
            Assert.False((await accounts.ConfirmMachine(Application.JalmeraId, "", "Rig")).Succeeded);
            Assert.True((await accounts.ConfirmMachine(Application.JalmeraId, "483920", "Rig")).Succeeded);
            Assert.True(RestProvider.IsLoggedIn);
            Assert.True((await ApiClients.Sessions.Heartbeat(Application.JalmeraId)).Succeeded);

            // Kept to show further down that logging in again issues a new token instead of
            // reusing this one.
            var token = RestProvider.Token;
            await RestProvider.Logout(Application.JalmeraId);
            Assert.False(RestProvider.IsLoggedIn);
            Assert.False((await ApiClients.Sessions.Heartbeat(Application.JalmeraId)).Succeeded);

            // A wrong password neither succeeds nor logs in, while the right one now succeeds
            // without another machine confirmation.
            Assert.False((await accounts.Login(Application.JalmeraId, "ann@example.test", "wrong")).Succeeded);
            Assert.False(RestProvider.IsLoggedIn);
            Assert.True((await accounts.Login(Application.JalmeraId, "ann@example.test", "secret")).Succeeded);
            Assert.True(RestProvider.IsLoggedIn);
            Assert.NotEqual(token, RestProvider.Token);
        }

        [Fact]
        public async Task NewsFeedGivesTheNewestItemsUpToTheLimitAndTheStatusIsUp()
        {
            var news = await ApiClients.News.GetNewsFeed(2);

            // With a limit of 2 exactly two titles come back, newest first.
            Assert.Equal(new[] { "Theme store", "Beta channel opened" }, news.Data.Select(n => n.Title));
            Assert.True(await ApiClients.Status.CheckStatus());
        }

        [Fact]
        public async Task StoreCreatesAThemeListsItAndTakesAFileForItsVersion()
        {
            var accounts = ApiClients.Accounts;
            // Results are not asserted; these calls set up a logged-in session under the theme
            // editor application for the store calls.
            await accounts.Register(Application.JalmeraThemeEditorId, "Theo", "theo@example.test", "pw");
            await accounts.Login(Application.JalmeraThemeEditorId, "theo@example.test", "pw");
            await accounts.ConfirmMachine(Application.JalmeraThemeEditorId, "1", "Desk");
            var store = ApiClients.Store;

            var version = (await store.CreateTheme("Night", "A dark theme", new Version(1, 0))).Data;
            var themes = (await store.GetThemes()).Data;
            // Values wrap at 256, so the bytes run 0 to 255 and then 0 to 43 (i = 299 gives 43).
            var bytes = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var upload = await store.UploadThemeFile(new ThemeFile { ThemeVersionId = version.Id, FileName = "night.atvotheme" }, bytes);

            Assert.Equal("1.0", version.Version);
            Assert.Contains(themes, t => t.Id == version.ThemeId && t.Name == "Night" && t.Description == "A dark theme");
            Assert.True(upload.Succeeded);
            // The server keeps uploaded bytes keyed by theme version id, and the exact content
            // must match.
            Assert.Equal(bytes, _fixture.Server.ThemeFiles[version.Id]);
            // An unknown theme version id is refused.
            Assert.False((await store.UploadThemeFile(new ThemeFile { ThemeVersionId = 999, FileName = "x" }, bytes)).Succeeded);
        }

        [Fact]
        public async Task LicencesAreRefusedAndTheClientSaysSo()
        {
            var list = await ApiClients.Licenses.Get();
            var add = await ApiClients.Licenses.Add("ABCD-EFGH");

            Assert.False(list.Succeeded);
            Assert.False(add.Succeeded);
            Assert.False(string.IsNullOrEmpty(add.ErrorUserFriendly));
        }

        [Fact]
        public async Task UpdatesListAChannelAndDownloadAVersionWithProgress()
        {
            var updates = ApiClients.Updates;
            Assert.Equal(new Version(1, 0, 0), (await updates.GetLauncherVersion()).Data.ToVersion());
            var beta = (await updates.GetVersions(UpdateChannels.Beta)).Data.Single();
            Assert.Equal("1.5.0", beta.Version);

            // Set from the ProgressChanged handler, so SpinUntil further down waits up to 5000 ms
            // for the last report to reach the full file size.
            long received = 0;
            var progress = new ProgressUpdater();
            progress.ProgressChanged += (s, e) => received = e.BytesReceived;
            var zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            Assert.True((await updates.DownloadUpdateByVersionId(progress, zipPath, UpdateChannels.Beta, beta.Id)).Succeeded);
            using (var zip = ZipFile.OpenRead(zipPath))
            {
                Assert.Contains("1.5.0", new StreamReader(zip.GetEntry("JALMERA.exe").Open()).ReadToEnd());
            }

            Assert.True(SpinWait.SpinUntil(() => received == beta.FileSizeBytes, 5000));
            Assert.Equal(new FileInfo(zipPath).Length, beta.FileSizeBytes);
            // The beta id is refused under the Stable channel, so a version id only resolves
            // within the channel it is asked for.
            Assert.False((await updates.DownloadUpdateByVersionId(progress, zipPath, UpdateChannels.Stable, beta.Id)).Succeeded);
        }

        [Fact]
        public async Task VersionCheckerPicksTheNewestVersionOfTheChannels()
        {
            // Channels combine as flags. Stable with Beta yields 1.5.0, Stable alone yields 1.4.0,
            // and None yields null.
            Assert.Equal("1.5.0", (await VersionChecker.GetNewestRemoteVersion(UpdateChannels.Stable | UpdateChannels.Beta)).Version);
            Assert.Equal("1.4.0", (await VersionChecker.GetNewestRemoteVersion(UpdateChannels.Stable)).Version);
            Assert.Null(await VersionChecker.GetNewestRemoteVersion(UpdateChannels.None));
        }
    }
}
