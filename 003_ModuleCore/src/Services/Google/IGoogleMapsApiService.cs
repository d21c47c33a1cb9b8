using System.Threading.Tasks;
using Module.Core.Models.GoogleMaps;

namespace Module.Core.Services.Google
{
    public interface IGoogleMapsApiService
    {
        /// <summary>
        /// The place at a point, or null when the geocoder finds none.
        /// </summary>
        Task<GoogleReverseGeocoding> GetReverseGeocoding(string latitude, string longitude, string apiKey);

        /// <summary>
        /// Places whose names match the text, nearest to the given point first.
        /// </summary>
        Task<GooglePlaceAutoCompleteResult> GetPlaces(string text, string latitude, string longitude);

        /// <summary>
        /// The place with the given id, or null when it is not found.
        /// </summary>
        Task<GooglePlace> GetPlaceDetails(string placeId);
    }
}
