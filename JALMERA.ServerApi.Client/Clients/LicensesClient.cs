/*
 * Lists and adds licenses under api/licenses, authenticating each request with the username and
 * password stored by a prior login.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class LicensesClient : ApiClientBase
    {
        internal LicensesClient() { }

        internal override string Resource => "api/licenses";

        public async Task<ApiResponse<List<License>>> Get()
        {
            var request = CreateRequest("");
            // With no arguments, the stored user name and password are sent, so these calls need
            // RestProvider.Login to have run first.
            request.IncludeCredentials();
            return await GetResponse<List<License>>(request);
        }

        public async Task<ApiResponse<License>> Add(string key)
        {
            var request = CreateRequest("add_license", Method.POST);
            request.IncludeCredentials();
            request.AddQueryParameter("key", key);
            return await GetResponse<License>(request);
        }
    }
}
