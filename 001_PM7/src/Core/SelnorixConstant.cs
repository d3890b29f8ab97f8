/*
 * Holds fixed label strings for error and HTTP details, such as status code, protocol and response
 * header; Error and ExceptionType repeat text that ApplicationConstant also defines, but as
 * separate constants.
 */
namespace PM7.Core
{
    public class SelnorixConstant
    {
        public const string Error = "Error";
        public const string ExceptionType = "Exception Type";
        public const string StackTrace = "Stack Trace";
        public const string Time = "Time";
        public const string UTCTime = "UTC Time";
        public const string HTTPResponseHeader = "HTTP Response Header";
        public const string HTTPProtocol = "HTTP Protocol";
        public const string HTTPServerResponse = "HTTP Server Response";
        public const string HTTPStatusCode = "HTTP Status Code";
        public const string HTTPStatusDescription = "HTTP Status Description";
    }
}
