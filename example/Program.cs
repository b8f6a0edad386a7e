// A short example of the JALMERA libraries: AES and RSA on a text, then the API clients against the
// server that JALMERA_SERVER_URL names, such as the stand-in server in stubs/JalmeraServer.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALMERA.EncryptionCore.Rsa;
using JALMERA.Server.Address;
using JALMERA.ServerApi.Client;
using JALMERA.ServerApi.Client.Util;
using JALMERA.ServerApi.Data;
using Aes = JALMERA.EncryptionCore.Aes.Aes;

namespace JALMERA.Example
{
    /// <summary>
    /// Runs the two ciphers on the text first, then uses the API clients only when the server
    /// variable is set, and returns 1 only for bad arguments.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Enum.TryParse ignores case and also accepts numbers and comma lists such as
            // "Stable,Beta", so an argument can name several channels at once, or None.
            if (args.Length < 2 || !Enum.TryParse(args[0], true, out UpdateChannels channel))
            {
                Console.WriteLine("Usage: JALMERA.Example.exe <Stable|Beta> <text> [AES key of 16, 24 or 32 characters]");
                return 1;
            }

            // Without a third argument the library's default key is used, and the same key goes to
            // both the encrypt and the decrypt call.
            var key = args.Length > 2 ? args[2] : Aes.DefaultKey;
            var aes = Aes.Encrypt(args[1], key);
            Console.WriteLine($"AES: {aes}\n  back: {Aes.Decrypt(aes, key)}");
            // The text is encrypted with the private key of a freshly made pair and read back with
            // the public key of that same pair.
            var keyPair = Rsa.GenerateKeyPair();
            var rsa = Rsa.Encrypt(args[1], keyPair.PrivateKey);
            Console.WriteLine($"RSA: {rsa}\n  back: {Rsa.Decrypt(rsa, keyPair.PublicKey)}");

            // Only whether the variable is set is checked here; its value is not read in this
            // method.
            if (Environment.GetEnvironmentVariable(ApiUrls.ServerUrlVariable) == null)
            {
                Console.WriteLine($"Set {ApiUrls.ServerUrlVariable} to the server's address to try the API clients.");
                return 0;
            }

            Console.WriteLine($"Server status OK: {await ApiClients.Status.CheckStatus()}");
            var news = await ApiClients.News.GetNewsFeed(5);
            // When the feed call fails, Report prints the error and the loop runs over an empty
            // sequence.
            foreach (var item in Report(news) ? news.Data : Enumerable.Empty<NewsItem>())
            {
                Console.WriteLine($"{item.Date:yyyy-MM-dd} {item.Title}: {item.Content}");
            }

            var versions = await ApiClients.Updates.GetVersions(channel);
            // Versions are compared after parsing, not as strings, so "1.10" comes before "1.9";
            // Version.Parse throws on a version string it cannot read.
            var newest = Report(versions) ? versions.Data.OrderByDescending(v => v.ToVersion()).FirstOrDefault() : null;
            // The list is printed even after a failed call; with no data it prints nothing after
            // the colon.
            Console.WriteLine($"{channel} versions: {string.Join(", ", versions.Data?.Select(v => v.Version) ?? Enumerable.Empty<string>())}");
            if (newest == null)
            {
                return 0;
            }

            Console.WriteLine($"Newest: {newest.Version}, release notes: {newest.ReleaseNotes}");
            var progress = new ProgressUpdater();
            // The handler captures newest, so each report sets the bytes received against the size
            // from the version list.
            progress.ProgressChanged += (s, e) => Console.WriteLine($"Downloaded {e.BytesReceived} of {newest.FileSizeBytes} bytes");
            // The file goes to the temp folder, named after the version: version "1.4.0" gives
            // JALMERA-1.4.0.zip.
            var file = Path.Combine(Path.GetTempPath(), $"JALMERA-{newest.Version}.zip");
            // The path is printed only when the download call reports success.
            if (Report(await ApiClients.Updates.DownloadUpdateByVersionId(progress, file, channel, newest.Id)))
            {
                Console.WriteLine($"Wrote {file}");
            }

            return 0;
        }

        /// <summary>
        /// Prints the client's user-friendly error for a failed call.
        /// </summary>
        private static bool Report(ApiResponse response)
        {
            if (!response.Succeeded)
            {
                Console.WriteLine($"Failed: {response.ErrorUserFriendly}");
            }

            return response.Succeeded;
        }
    }
}
