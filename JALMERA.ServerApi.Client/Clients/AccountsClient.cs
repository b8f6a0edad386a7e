/*
 * Wraps the account endpoints under api/account: registration, login and machine confirmation. On
 * a successful reply, Login and ConfirmMachine store the user, password and token in RestProvider,
 * and later requests read them through IncludeToken and IncludeCredentials. A login reply that
 * fails but still carries user data is kept as an unconfirmed user. ConfirmMachine then uses that
 * user's email and the stored token to finish the login.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public class AccountsClient : ApiClientBase
    {
        internal AccountsClient() { }

        internal override string Resource => "api/account";

        public async Task<ApiResponse<User>> Register(int applicationId, string fullname, string email, string password)
        {
            var request = CreateRequest("register", Method.POST);
            // The email and password are passed explicitly, so the stored session values are not
            // used for this request.
            request.IncludeCredentials(email, password);
            request.IncludeAppId(applicationId);
            request.AddQueryParameter("fullname", fullname);
            return await GetResponse<User>(request);
        }

        public async Task<ApiResponse<UserLogin>> Login(int applicationId, string email, string password)
        {
            try
            {
                // Clears the previous session first, so that its Close cannot clear this login.
                await RestProvider.Logout(applicationId);
                var request = CreateRequest("login", Method.POST);
                request.IncludeCredentials(email, password);
                request.IncludeAppId(applicationId);
                request.AddQueryParameter("mac", RestProvider.MacAddress);

                var response = await ExecuteAsync<UserLogin>(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 reply with an empty body leaves Data null; the exception that follows
                    // is caught below and returned as an exception response.
                    if (response.Data.Succeeded)
                    {
                        RestProvider.Login(response.Data.Data, password);
                    }
                    else if (response.Data.Data != null)
                    {
                        // A failed reply that still holds user data records the user as not
                        // confirmed, along with the password and token, so ConfirmMachine can
                        // complete the login.
                        RestProvider.LoginButNotConfirmed(response.Data.Data, password);
                    }
                    return response.Data;
                }
                return ErrorResponse(response);
            }
            catch (Exception ex)
            {
                return ExceptionResponse<UserLogin>(ex);
            }
        }

        public async Task<ApiResponse<UserLogin>> ConfirmMachine(int applicationId, string key, string machineName)
        {
            try
            {
                var request = CreateRequest("confirm_machine", Method.POST);
                // If no unconfirmed user is stored, IncludeToken falls back to the logged-in
                // user's name for the username header.
                request.IncludeToken(RestProvider.UserNotConfirmed?.Email, RestProvider.Token);
                request.IncludeAppId(applicationId);
                request.AddQueryParameter("mac", RestProvider.MacAddress);
                request.AddQueryParameter("key", key);
                request.AddQueryParameter("machineName", machineName);

                var response = await ExecuteAsync<UserLogin>(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    if (response.Data.Succeeded)
                    {
                        // The password saved by the earlier Login call carries over to the now
                        // confirmed session.
                        RestProvider.Login(response.Data.Data, RestProvider.Password);
                    }
                    return response.Data;
                }
                return ErrorResponse(response);
            }
            catch (Exception ex)
            {
                return ExceptionResponse<UserLogin>(ex);
            }
        }
    }
}
