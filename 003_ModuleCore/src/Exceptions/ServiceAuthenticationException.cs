using System;

namespace Module.Core.Exceptions
{
    /// <summary>
    /// A service refused the request because the user is not (or no longer) signed in: HTTP 401
    /// or 403. Content holds the response body.
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content) : base(content)
        {
            Content = content;
        }
    }
}
