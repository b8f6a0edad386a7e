/*
 * Holds the single RestClient and the process-wide session state shared by all API clients. Login
 * and LoginButNotConfirmed write the user, password and token, and Logout clears them. The
 * extension methods read these values to fill request headers when no explicit values are given.
 * Because the state is static, all clients act for one user at a time, and a new login replaces
 * the previous one.
 */
using JALMERA.Server.Address;
using JALMERA.ServerApi.Client.Models;
using JALMERA.ServerApi.Client.Serialization;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client
{
    public static class RestProvider
    {
        private const string UsernameKey = "username";

        private const string PasswordKey = "password";

        private const string TokenKey = "token";

        private static string _macAddress;

        static RestProvider()
        {
            // These handlers replace RestSharp's default deserializer for the listed content
            // types, so responses are read with Newtonsoft.
            Client = new RestClient(ApiUrls.ApiBaseUrl);
            Client.AddHandler("application/json", NewtonsoftJsonSerializer.Default);
            Client.AddHandler("text/json", NewtonsoftJsonSerializer.Default);
            Client.AddHandler("text/x-json", NewtonsoftJsonSerializer.Default);
            Client.AddHandler("text/javascript", NewtonsoftJsonSerializer.Default);
            Client.AddHandler("*+json", NewtonsoftJsonSerializer.Default);
        }

        public static RestClient Client { get; }

        public static LocalUser User { get; private set; }

        public static LocalUser UserNotConfirmed { get; private set; }

        public static string Password { get; private set; }

        public static string Token { get; private set; }

        /// <summary>
        /// The address is looked up on first read and cached. An empty result from GetMacAddress is
        /// not cached, so the lookup runs again on the next read.
        /// </summary>
        internal static string MacAddress
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_macAddress))
                {
                    _macAddress = GetMacAddress();
                }
                return _macAddress;
            }
        }

        /// <summary>
        /// LoginButNotConfirmed sets a token but no User, so an unconfirmed login leaves this
        /// false.
        /// </summary>
        public static bool IsLoggedIn => User != null && !string.IsNullOrWhiteSpace(Token);

        public static void Login(UserLogin login, string password)
        {
            User = LocalUser.FromLogin(login);
            Password = password;
            Token = login.LoginToken;
        }

        public static void LoginButNotConfirmed(UserLogin login, string password)
        {
            UserNotConfirmed = LocalUser.FromLogin(login);
            Password = password;
            Token = login.LoginToken;
        }

        /// <summary>
        /// Clears the fields as soon as Close has taken the token, so its answer cannot clear a
        /// later session.
        /// </summary>
        public static async System.Threading.Tasks.Task Logout(int applicationId)
        {
            var close = ApiClients.Sessions.Close(applicationId);
            User = null;
            Password = null;
            Token = null;
            await close;
        }

        public static RestRequest CreateRequest(string resource, Method method = Method.GET)
        {
            // Each request gets a new serializer instance, because Default builds a fresh one on
            // every read.
            return new RestRequest(resource, method) { JsonSerializer = NewtonsoftJsonSerializer.Default };
        }

        /// <summary>
        /// Empty or whitespace arguments fall back to the stored user name and password. Either
        /// value can still be null if nobody has logged in.
        /// </summary>
        public static void IncludeCredentials(this RestRequest request, string username = "", string password = "")
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                username = User?.UserName;
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                password = Password;
            }
            request.AddHeader(UsernameKey, username);
            request.AddHeader(PasswordKey, password);
        }

        /// <summary>
        /// Uses the same fallback as IncludeCredentials, but sends the token header in place of the
        /// password.
        /// </summary>
        public static void IncludeToken(this RestRequest request, string username = "", string token = "")
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                username = User?.UserName;
            }
            if (string.IsNullOrWhiteSpace(token))
            {
                token = Token;
            }
            request.AddHeader(UsernameKey, username);
            request.AddHeader(TokenKey, token);
        }

        public static void IncludeAppId(this RestRequest request, int applicationId)
        {
            request.AddQueryParameter("applicationId", applicationId.ToString());
        }

        public static void IncludeJalmera(this RestRequest request)
        {
            IncludeAppId(request, Application.JalmeraId);
        }

        public static void IncludeThemeEditor(this RestRequest request)
        {
            IncludeAppId(request, Application.JalmeraThemeEditorId);
        }

        /// <summary>
        /// Asks WMI for the network adapter configurations and returns the MACAddress of the first
        /// one with IP enabled. It returns an empty string when no adapter qualifies or the query
        /// throws.
        /// </summary>
        private static string GetMacAddress()
        {
            try
            {
                using (var networkConfigs = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration"))
                using (var instances = networkConfigs.GetInstances())
                {
                    foreach (System.Management.ManagementObject networkConfig in instances)
                    {
                        // Each adapter object is disposed as the loop moves on, including the one
                        // whose address is returned.
                        using (networkConfig)
                        {
                            var isIpEnabled = (bool)networkConfig["ipEnabled"];
                            if (isIpEnabled)
                            {
                                return (string)networkConfig["MACAddress"];
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Don't care.
            }
            return string.Empty;
        }
    }
}
