using System.Net;
using System.Net.Http;

namespace Module.Core.Exceptions
{
    /// <summary>
    /// A service answered with an error status other than 400, 401 and 403; the message is the
    /// response body.
    /// </summary>
    public class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpStatusCode HttpCode { get; }

        public HttpRequestExceptionEx(HttpStatusCode code, string message) : base(message)
        {
            HttpCode = code;
        }
    }
}
