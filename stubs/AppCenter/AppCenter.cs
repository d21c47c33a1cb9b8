// Stands in for the App Center SDK entry point (Microsoft.AppCenter.AppCenter): only the members the app calls.
// Start does nothing: there is no App Center service to report to.
using System;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose
    }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; }

        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
