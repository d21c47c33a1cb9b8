// Stands in for Xamarin.Essentials' Geolocation: there is no GPS, so the position is the one given by the setting
// SYRIRIA_GPS ("lat,lng", invariant culture), or a point in Jakarta when it is not set; "off" stands for location
// services turned off, and a position asked for then throws FeatureNotEnabledException as Essentials does.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    public static class Geolocation
    {
        const string DefaultPosition = "-6.2,106.816666";

        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(ReadPosition());
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return Task.FromResult(ReadPosition());
        }

        static Location ReadPosition()
        {
            var setting = Environment.GetEnvironmentVariable("SYRIRIA_GPS");
            if (string.IsNullOrWhiteSpace(setting))
                setting = DefaultPosition;

            if (setting.Trim() == "off")
                throw new FeatureNotEnabledException("Location services are not enabled on device.");

            var parts = setting.Split(',');
            if (parts.Length != 2)
                throw new FormatException($"SYRIRIA_GPS must be \"lat,lng\", not \"{setting}\".");

            return new Location(
                double.Parse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }
}
