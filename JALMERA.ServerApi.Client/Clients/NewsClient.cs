/*
 * Fetches the news feed from api/news/feed without credentials, passing the item limit as a query
 * parameter (limit=10 by default).
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class NewsClient : ApiClientBase
    {
        internal NewsClient() { }

        internal override string Resource => "api/news";

        public async Task<ApiResponse<List<NewsItem>>> GetNewsFeed(int limit = 10)
        {
            var request = CreateRequest("feed");
            request.AddQueryParameter("limit", limit.ToString());
            return await GetResponse<List<NewsItem>>(request);
        }
    }
}
