using System;

namespace Module.Core.Exceptions
{
    /// <summary>
    /// A service answered HTTP 400. Message is the response body, the JSON of a
    /// ValidationViewModel.
    /// </summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(string content) : base(content)
        {
        }
    }
}
