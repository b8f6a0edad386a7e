/*
 * Keeps a server session alive and ends it. Each GET request carries the stored username and token
 * headers plus the application id.
 */
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class SessionsClient: ApiClientBase
    {
        internal SessionsClient() { }

        internal override string Resource => "api/sessions";

        public async Task<ApiResponse> Heartbeat(int applicationId)
        {
            var request = CreateRequest("heartbeat");
            request.IncludeToken();
            request.IncludeAppId(applicationId);
            return await GetResponse(request);
        }

        public async Task<ApiResponse> Close(int applicationId)
        {
            // RestProvider.Logout calls this before it clears the stored token, so the token
            // header is still set here.
            var request = CreateRequest("close");
            request.IncludeToken();
            request.IncludeAppId(applicationId);
            return await GetResponse(request);
        }
    }
}
