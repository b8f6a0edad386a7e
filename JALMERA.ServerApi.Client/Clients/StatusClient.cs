/*
 * Reports whether the server answers api/status/check, reducing the ApiResponse to a single flag.
 */
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class StatusClient: ApiClientBase
    {
        internal StatusClient() { }

        internal override string Resource => "api/status";

        public async Task<bool> CheckStatus()
        {
            var request = CreateRequest("check");
            var response = await GetResponse(request);
            // Every error path in GetResponse sets IsStatusOk to false, so the result is true only
            // for a 200 reply whose body reports an OK status.
            return response != null && response.IsStatusOk;
        }
    }
}
