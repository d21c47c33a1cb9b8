using System;

namespace Module.Core.Exceptions
{
    /// <summary>
    /// No newer version of the app could be found in the store.
    /// </summary>
    public class LatestVersionException : Exception
    {
        public LatestVersionException()
        {
        }

        public LatestVersionException(string message) : base(message)
        {
        }
    }
}
