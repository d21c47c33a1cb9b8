using Newtonsoft.Json;

namespace Module.Core.Models.GoogleMaps
{
    /// <summary>
    /// One suggestion of the place search, as the Places autocomplete answer names its fields.
    /// </summary>
    public class GooglePlaceAutoCompletePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }
    }
}
