using System;
using System.Configuration;
using JALMERA.ServerApi.Data;

namespace JALMERA.Launcher.Code
{
    /// <summary>
    /// The launcher's settings from its App.config.
    /// </summary>
    public sealed class LauncherSettings
    {
        public static LauncherSettings Instance { get; } = new LauncherSettings();

        /// <summary>
        /// The appSettings key Channel; Stable where the key is missing or names no channel.
        /// </summary>
        public UpdateChannels Channel =>
            Enum.TryParse(ConfigurationManager.AppSettings["Channel"], true, out UpdateChannels channel)
            && channel != UpdateChannels.None && Enum.IsDefined(typeof(UpdateChannels), channel)
                ? channel
                : UpdateChannels.Stable;
    }
}
