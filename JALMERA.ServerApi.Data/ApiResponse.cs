namespace JALMERA.ServerApi.Data
{
    /// <summary>
    /// The body of every server answer; the clients build the same shape for transport errors.
    /// </summary>
    public class ApiResponse
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorUserFriendly { get; set; }

        /// <summary>
        /// True for an answer read from a 200 response; only the clients' error helpers set it false.
        /// </summary>
        public bool IsStatusOk { get; set; } = true;

        public static ApiResponse Ok()
        {
            return new ApiResponse { Succeeded = true };
        }

        /// <summary>
        /// Without a user-friendly text the message is shown to the user as well.
        /// </summary>
        public static ApiResponse Error(string message, string userFriendly = null)
        {
            return new ApiResponse { ErrorMessage = message, ErrorUserFriendly = userFriendly ?? message };
        }

        public static ApiResponse Error(ErrorCode errorCode)
        {
            return Error(errorCode.Code, errorCode.Description);
        }
    }

    public class ApiResponse<T> : ApiResponse
    {
        public T Data { get; set; }

        public static ApiResponse<T> Error(T data, string message, string userFriendly)
        {
            return new ApiResponse<T> { Data = data, ErrorMessage = message, ErrorUserFriendly = userFriendly ?? message };
        }
    }
}
