// Stands in for Xamarin.Essentials' Map (opening the maps app at a place): there is no maps app, so each target is
// recorded in Opened and printed to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NavigationMode
    {
        None,
        Driving
    }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static List<(Location Location, MapLaunchOptions Options)> Opened { get; } = new List<(Location, MapLaunchOptions)>();

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));

            lock (Opened)
                Opened.Add((location, options));
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Map opened: {0},{1} ({2})",
                location.Latitude, location.Longitude, options?.NavigationMode ?? NavigationMode.None));
            return Task.CompletedTask;
        }
    }
}
