// Stands in for App Center Crashes (Microsoft.AppCenter.Crashes): a tracked error is written as one line to standard
// error, and no crash is ever recorded from an earlier session.
using System;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation
    {
        AlwaysSend
    }

    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            var message = exception?.Message?.Replace(Environment.NewLine, " ").Replace("\n", " ");
            Console.Error.WriteLine($"Crashes error: {exception?.GetType().FullName}: {message}");
        }

        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
        }

        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            return Task.FromResult(false);
        }
    }
}
