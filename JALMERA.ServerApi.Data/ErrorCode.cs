/*
 * Defines an error as an immutable pair of code and description, with predefined instances grouped
 * by where they arise, such as the client's no-response error.
 */
namespace JALMERA.ServerApi.Data
{
    public class ErrorCode
    {
        public ErrorCode(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; }

        public string Description { get; }
    }

    public static class ErrorCodes
    {
        public static class Client
        {
            public static readonly ErrorCode NoResponse = new ErrorCode("CLIENT_NO_RESPONSE", "The server did not answer.");
        }
    }
}
