/*
 * Queries launcher and update versions through RestSharp, and downloads an update file directly
 * with WebClient while reporting progress to a ProgressUpdater.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using JALMERA.Server.Address;
using JALMERA.ServerApi.Client.Util;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class UpdatesClient : ApiClientBase
    {
        internal UpdatesClient() { }

        internal override string Resource => "api/updates";

        public async Task<ApiResponse<LauncherUpdateVersion>> GetLauncherVersion()
        {
            var request = CreateRequest("launcherversion");
            return await GetResponse<LauncherUpdateVersion>(request);
        }

        public async Task<ApiResponse<List<UpdateVersion>>> GetVersions(UpdateChannels channels)
        {
            var request = RestProvider.CreateRequest(GetUrl("versions"));
            // The channels value is sent as its integer form; for example, a value of 3 becomes
            // channels=3.
            request.AddQueryParameter("channels", ((int)channels).ToString());
            return await GetResponse<List<UpdateVersion>>(request);
        }

        public async Task<ApiResponse> DownloadUpdateByVersionId(ProgressUpdater progress, string localFilePath, UpdateChannels channels, int versionId)
        {
            try
            {
                // This download does not use RestSharp, so the absolute URL comes from ApiUrls and
                // the query string is written by hand. For example, channels 3 and versionId 42
                // give ...?channels=3&versionId=42. No token or credentials are sent.
                var url = ApiUrls.GetApiPath(GetUrl("update_by_id"));
                url = $"{url}?channels={(int)channels}&versionId={versionId}";
                using (var client = new WebClient())
                {
                    // BytesReceived is the running total so far, not the size of the latest chunk.
                    client.DownloadProgressChanged += (s, e) => progress.SetBytesReceived(e.BytesReceived);
                    await client.DownloadFileTaskAsync(new Uri(url), localFilePath);
                }
                return ApiResponse.Ok();
            }
            catch (Exception ex)
            {
                // Any failure, including an HTTP error status from the download, is returned as an
                // exception response instead of being thrown.
                return ExceptionResponse(ex);
            }
        }
    }
}
