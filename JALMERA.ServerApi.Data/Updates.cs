using System;

namespace JALMERA.ServerApi.Data
{
    /// <summary>
    /// Channels travel as one number, so a request can name several at once.
    /// </summary>
    [Flags]
    public enum UpdateChannels
    {
        None = 0,
        Stable = 1,
        Beta = 2,
    }

    public class UpdateVersion
    {
        public int Id { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// HTML text.
        /// </summary>
        public string ReleaseNotes { get; set; }

        public long FileSizeBytes { get; set; }

        public UpdateChannels HighestChannel { get; set; }

        public Version ToVersion() => System.Version.Parse(Version);
    }

    public class LauncherUpdateVersion
    {
        public string Version { get; set; }

        public string DownloadUrl { get; set; }

        public Version ToVersion() => System.Version.Parse(Version);
    }
}
