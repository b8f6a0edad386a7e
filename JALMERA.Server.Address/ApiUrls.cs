using System;

namespace JALMERA.Server.Address
{
    /// <summary>
    /// Central place for BOTH the custom API base URL and the website base URL
    /// </summary>
    public static class ApiUrls
    {
        /// <summary>
        /// The environment variable that points both URLs at another server.
        /// </summary>
        public const string ServerUrlVariable = "JALMERA_SERVER_URL";

        /// <summary>
        /// Must keep its trailing slash, since the resource is appended with no separator.
        /// </summary>
        public static readonly string ApiBaseUrl = FromSetting("https://portal.example/");

        public static readonly string WebsiteBaseUrl = FromSetting("https://portal.example/");

        /// <summary>
        /// Builds the full API URL for a resource, e.g. "Api/V1/System/SendCode"
        /// </summary>
        public static string GetApiPath(string resource)
        {
            resource = resource.TrimStart('/', '\\');
            return ApiBaseUrl + resource;
        }

        /// <summary>
        /// Builds the full URL for any other route/path on the website
        /// </summary>
        public static string GetWebsitePath(string resource)
        {
            resource = resource.TrimStart('/', '\\');
            return WebsiteBaseUrl + resource;
        }

        private static string FromSetting(string defaultUrl)
        {
            var url = Environment.GetEnvironmentVariable(ServerUrlVariable);
            return string.IsNullOrWhiteSpace(url) ? defaultUrl : url.TrimEnd('/') + "/";
        }
    }
}
