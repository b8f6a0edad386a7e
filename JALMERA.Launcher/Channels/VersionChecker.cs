using System.Linq;
using System.Threading.Tasks;
using JALMERA.ServerApi.Client;
using JALMERA.ServerApi.Data;

namespace JALMERA.Launcher.Channels
{
    public static class VersionChecker
    {
        /// <summary>
        /// The newest version of the channel on the server, or null when the call fails or lists
        /// none.
        /// </summary>
        public static async Task<UpdateVersion> GetNewestRemoteVersion(UpdateChannels channel)
        {
            var versions = await ApiClients.Updates.GetVersions(channel);
            if (versions == null || !versions.Succeeded || versions.Data == null)
            {
                return null;
            }

            return versions.Data.OrderByDescending(v => v.ToVersion()).FirstOrDefault();
        }
    }
}
