// Stands in for App Center Analytics (Microsoft.AppCenter.Analytics): an event is written as one line to standard error.
using System;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.Error.WriteLine($"Analytics event: {name}");
        }
    }
}
