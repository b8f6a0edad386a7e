/*
 * Shared request plumbing for the API clients: each subclass supplies its Resource prefix, builds
 * requests through CreateRequest and sends them with GetResponse, which turns every outcome into
 * an ApiResponse. A missing response, a status other than 200 and a thrown exception each become
 * an error response with IsStatusOk set to false. Callers therefore get a value rather than an
 * exception. The static helpers are internal, so clients such as AccountsClient can build the same
 * error shapes when they handle the raw response themselves.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using JALMERA.ServerApi.Data;
using RestSharp;

namespace JALMERA.ServerApi.Client.Clients
{
    public abstract class ApiClientBase
    {
        internal ApiClientBase()
        {
        }

        internal abstract string Resource { get; }

        /// <summary>
        /// Joins the resource prefix and the endpoint name after trimming every leading slash from
        /// the name. For example, with Resource "api/news", both "/feed" and "feed" give
        /// "api/news/feed", and an empty name gives "api/news/".
        /// </summary>
        protected string GetUrl(string method)
        {
            if (method.StartsWith("/"))
            {
                method = method.TrimStart('/');
            }
            return Resource + "/" + method;
        }

        protected RestRequest CreateRequest(string name, Method method = Method.GET)
        {
            return RestProvider.CreateRequest(GetUrl(name), method);
        }

        protected async Task<IRestResponse<ApiResponse>> ExecuteAsync(IRestRequest request)
        {
            // Both ExecuteAsync overloads go through RestProvider.Client, so they share its base
            // URL and the JSON handlers registered there.
            return await RestProvider.Client.ExecuteTaskAsync<ApiResponse>(request);
        }

        protected async Task<IRestResponse<ApiResponse<T>>> ExecuteAsync<T>(IRestRequest request)
            where T : class
        {
            return await RestProvider.Client.ExecuteTaskAsync<ApiResponse<T>>(request);
        }

        protected async Task<ApiResponse> GetResponse(IRestRequest request)
        {
            try
            {
                var response = await ExecuteAsync(request);
                if (response == null)
                {
                    return EmptyResponse();
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return ErrorResponse(response);
                }
                // On a 200 reply the deserialized body is returned as is, so its IsStatusOk and
                // Succeeded values come from the server's JSON.
                return response.Data;
            }
            catch (Exception ex)
            {
                return ExceptionResponse(ex);
            }
        }

        protected async Task<ApiResponse<T>> GetResponse<T>(IRestRequest request)
            where T : class
        {
            try
            {
                var response = await ExecuteAsync<T>(request);
                if (response == null)
                {
                    return EmptyResponse<T>();
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return ErrorResponse(response);
                }
                return response.Data;
            }
            catch (Exception ex)
            {
                return ExceptionResponse<T>(ex);
            }
        }

        #region Error Responses

        /// <summary>
        /// Passes the full exception text, with its stack trace, as the first argument and the
        /// short message as the second.
        /// </summary>
        internal static ApiResponse ExceptionResponse(Exception ex)
        {
            var response = ApiResponse.Error(ex.ToString(), ex.Message);
            response.IsStatusOk = false;
            return response;
        }

        internal static ApiResponse<T> ExceptionResponse<T>(Exception ex)
            where T : class
        {
            var response = ApiResponse<T>.Error(default(T), ex.ToString(), ex.Message);
            response.IsStatusOk = false;
            return response;
        }

        internal static ApiResponse ErrorResponse(string message, string userFriendly = null)
        {
            return new ApiResponse
            {
                Succeeded = false,
                ErrorMessage = message,
                ErrorUserFriendly = userFriendly ?? message,
                IsStatusOk = false,
            };
        }

        internal static ApiResponse<T> ErrorResponse<T>(string message, string userFriendly = null)
        {
            return new ApiResponse<T>
            {
                Succeeded = false,
                ErrorMessage = message,
                ErrorUserFriendly = userFriendly ?? message,
                IsStatusOk = false,
            };
        }

        internal static ApiResponse ErrorResponse(IRestResponse response)
        {
            // Joins RestSharp's error message and exception text with a newline; when both are
            // null the result is just "\n". The second text names the status, for example "Unknown
            // error, response status code NotFound." for a 404.
            var error = ApiResponse.Error(
                response.ErrorMessage + "\n" + response.ErrorException?.ToString(),
                $"Unknown error, response status code {response.StatusCode}.");
            error.IsStatusOk = false;
            return error;
        }

        internal static ApiResponse<T> ErrorResponse<T>(IRestResponse<ApiResponse<T>> response)
            where T : class
        {
            var error = ApiResponse<T>.Error(
                default(T),
                response.ErrorMessage + "\n" + response.ErrorException?.ToString(),
                $"Unknown error, response status code {response.StatusCode}.");
            error.IsStatusOk = false;
            return error;
        }

        internal static ApiResponse EmptyResponse()
        {
            var response = ApiResponse.Error(ErrorCodes.Client.NoResponse);
            response.IsStatusOk = false;
            return response;
        }

        internal static ApiResponse<T> EmptyResponse<T>()
        {
            var error = ErrorCodes.Client.NoResponse;
            return new ApiResponse<T>
            {
                IsStatusOk = false,
                Succeeded = false,
                ErrorMessage = error.Code,
                ErrorUserFriendly = error.Description,
            };
        }

        #endregion
    }
}
