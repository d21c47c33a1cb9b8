/*
 * Builds query addresses under the Maps endpoints of GlobalSetting, escaping every value, fetches
 * them through the request provider and turns Google's JSON into the app's models. Reverse
 * geocoding takes its key as an argument, while place search and place details read it from the
 * settings service. Reverse geocoding maps each result through ToAreaResult, which picks area
 * names by component type through AreaName. Place details read name, address and position from the
 * single result. Both JSON readers return null when the answer lacks the parts they need, and
 * autocomplete is deserialized straight into its result type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Module.Core.Models.GoogleMaps;
using Module.Core.Services.RequestProvider;
using Module.Core.Services.Settings;
using Newtonsoft.Json.Linq;

namespace Module.Core.Services.Google
{
    /// <summary>
    /// Calls the Google Maps web API (geocoding, place autocomplete and place details) at the
    /// address GlobalSetting gives, and reads Google's JSON answers.
    /// </summary>
    public class GoogleMapsApiService : IGoogleMapsApiService
    {
        /// <summary>
        /// Google's address component types for the four area levels, matched exactly against each
        /// component's "types" array.
        /// </summary>
        private const string AreaLevel1Type = "administrative_area_level_1";
        private const string AreaLevel2Type = "administrative_area_level_2";
        private const string AreaLevel3Type = "administrative_area_level_3";
        private const string AreaLevel4Type = "administrative_area_level_4";

        // Place suggestions are looked for within 50 km of the given point.
        private const int PlacesRadius = 50000;

        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        public GoogleMapsApiService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Address and position come from the best (first) match. Each area level comes from the
        /// first match that has it, and AreaResults keeps every match.
        /// </summary>
        public async Task<GoogleReverseGeocoding> GetReverseGeocoding(string latitude, string longitude, string apiKey)
        {
            var uri = $"{GlobalSetting.Instance.GoogleGeocodeEndpoint}?latlng={Escape(latitude)},{Escape(longitude)}&key={Escape(apiKey)}";
            var response = await _requestProvider.GetAsync<JObject>(uri);

            // A null response or a missing or non-array "results" gives a null list, and
            // non-object items are dropped, so the caller gets null rather than an exception.
            var results = (response?["results"] as JArray)?.OfType<JObject>().ToList();
            if (results == null || results.Count == 0)
            {
                return null;
            }

            // Example: match A has a province and a city, match B a city and a district; Address
            // and position come from A, AreaLevel1 and AreaLevel2 from A, AreaLevel3 from B, since
            // each level takes the first non-empty value in order.
            var areaResults = results.Select(ToAreaResult).ToList();
            var best = areaResults[0];

            return new GoogleReverseGeocoding
            {
                Address = best.Address,
                Latitude = best.Latitude,
                Longitude = best.Longitude,
                AreaLevel1 = areaResults.Select(x => x.AreaLevel1).FirstOrDefault(x => !string.IsNullOrEmpty(x)),
                AreaLevel2 = areaResults.Select(x => x.AreaLevel2).FirstOrDefault(x => !string.IsNullOrEmpty(x)),
                AreaLevel3 = areaResults.Select(x => x.AreaLevel3).FirstOrDefault(x => !string.IsNullOrEmpty(x)),
                AreaLevel4 = areaResults.Select(x => x.AreaLevel4).FirstOrDefault(x => !string.IsNullOrEmpty(x)),
                AreaResults = areaResults
            };
        }

        public async Task<GooglePlaceAutoCompleteResult> GetPlaces(string text, string latitude, string longitude)
        {
            // Text and coordinates are escaped, so commas, spaces or ampersands typed into the
            // search stay inside their own parameter.
            var uri = $"{GlobalSetting.Instance.GooglePlaceAutocompleteEndpoint}?input={Escape(text)}" +
                      $"&location={Escape(latitude)},{Escape(longitude)}&radius={PlacesRadius}" +
                      $"&key={Escape(_settingsService.GoogleMapsKey)}";

            return await _requestProvider.GetAsync<GooglePlaceAutoCompleteResult>(uri);
        }

        public async Task<GooglePlace> GetPlaceDetails(string placeId)
        {
            var uri = $"{GlobalSetting.Instance.GooglePlaceDetailsEndpoint}?place_id={Escape(placeId)}" +
                      $"&fields=name,formatted_address,geometry&key={Escape(_settingsService.GoogleMapsKey)}";
            var response = await _requestProvider.GetAsync<JObject>(uri);

            // Only a missing location gives null; name and address may still come back null
            // through the string casts.
            var result = response?["result"] as JObject;
            var location = result?["geometry"]?["location"];
            if (location == null)
            {
                return null;
            }

            return new GooglePlace
            {
                Name = (string)result["name"],
                Address = (string)result["formatted_address"],
                Latitude = (double)location["lat"],
                Longitude = (double)location["lng"]
            };
        }

        private static GoogleReverseGeocoding.AreaResult ToAreaResult(JObject result)
        {
            // A result without address_components gets an empty list, so every area level is then
            // null, and a missing position becomes 0, 0.
            var components = (result["address_components"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var location = result["geometry"]?["location"];

            return new GoogleReverseGeocoding.AreaResult
            {
                Address = (string)result["formatted_address"],
                AreaLevel1 = AreaName(components, AreaLevel1Type),
                AreaLevel2 = AreaName(components, AreaLevel2Type),
                AreaLevel3 = AreaName(components, AreaLevel3Type),
                AreaLevel4 = AreaName(components, AreaLevel4Type),
                Latitude = location?["lat"]?.Value<double>() ?? 0,
                Longitude = location?["lng"]?.Value<double>() ?? 0
            };
        }

        /// <summary>
        /// Takes the long name of the first component whose types include the given one, or null
        /// when none does.
        /// </summary>
        private static string AreaName(IEnumerable<JObject> components, string type)
        {
            var component = components.FirstOrDefault(c => c["types"] is JArray types && types.Any(t => (string)t == type));
            return (string)component?["long_name"];
        }

        private static string Escape(string value)
        {
            // A null value becomes an empty parameter instead of throwing; "-6.2" stays as it is,
            // while a space becomes "%20".
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
