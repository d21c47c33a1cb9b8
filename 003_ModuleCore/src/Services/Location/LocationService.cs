/*
 * Both position methods ask Xamarin.Essentials Geolocation for a medium-accuracy fix. Only
 * GetLastGpsLocation tries the cached fix first. The two site lists come from GlobalSetting
 * endpoints through the injected IRequestProvider, with the caller's token sent as a bearer token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core.Services.RequestProvider;
using Xamarin.Essentials;

namespace Module.Core.Services.Location
{
    /// <summary>
    /// Reads the phone's position and asks the server for the MCP (factory) and MP (collection
    /// point) sites.
    /// </summary>
    public class LocationService : ILocationService
    {
        private readonly IRequestProvider _requestProvider;

        public LocationService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        public async Task<(double latitude, double longitude)> GetGpsLocation()
        {
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
            return (location.Latitude, location.Longitude);
        }

        public async Task<(double Latitude, double Longitude)> GetLastGpsLocation()
        {
            // GetLastKnownLocationAsync gives null when the platform holds no cached fix. The ??
            // then waits for a fresh medium-accuracy reading, which is slower but still yields a
            // position.
            var location = await Geolocation.GetLastKnownLocationAsync()
                           ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
            return (location.Latitude, location.Longitude);
        }

        public async Task<IEnumerable<Models.Location.Location>> GetMCPLocations(string token)
        {
            // An empty response body comes back from the request provider as null, not as an empty
            // list, so callers must handle null.
            return await _requestProvider.GetAsync<List<Models.Location.Location>>(GlobalSetting.Instance.MCPLocationsEndpoint, token);
        }

        public async Task<IEnumerable<Models.Location.Location>> GetMPLocations(string token)
        {
            return await _requestProvider.GetAsync<List<Models.Location.Location>>(GlobalSetting.Instance.MPLocationsEndpoint, token);
        }
    }
}
