// Stands in for Xamarin.Essentials' Launcher: there is no other app to hand a URI to, so each URI is recorded in
// Opened and printed to standard output.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            lock (Opened)
                Opened.Add(uri);
            Console.WriteLine($"Launcher opened: {uri}");
            return Task.CompletedTask;
        }

        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }
}
