/*
 * Checks that Logger.Log returns the path of the file it wrote, directly inside the Logs folder
 * under the user's Personal folder. The file must hold the action, the exception message, the
 * inner exception under its heading, and the session text under its heading.
 */
using System;
using System.IO;
using JALMERA.Logging.Code;
using Xunit;

namespace JALMERA.Tests
{
    public class LoggingTests
    {
        private static readonly string LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Elvilio.in", "JALMERA", "Logs");

        [Fact]
        public void LogWritesTheActionAndTheExceptionUnderTheLogFolder()
        {
            var path = Logger.Log("Loading theme", new InvalidOperationException("theme file broken"));

            Assert.Equal(LogFolder, Path.GetDirectoryName(path));
            var log = File.ReadAllText(path);
            Assert.Contains("Loading theme", log);
            Assert.Contains("theme file broken", log);
        }

        [Fact]
        public void LogWithSessionInfoWritesTheInnerExceptionAndTheSession()
        {
            var exception = new Exception("outer", new IOException("disk full"));

            // The third argument is the session text, which is expected after the session heading
            // line.
            var log = File.ReadAllText(Logger.Log("Saving", exception, "Track: Spa"));

            Assert.Contains("Inner Exception:" + Environment.NewLine + "System.IO.IOException: disk full", log);
            Assert.Contains("### SESSION INFO ###" + Environment.NewLine + "Track: Spa", log);
        }
    }
}
