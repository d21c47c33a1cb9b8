/*
 * JSON.NET fills this autocomplete answer from its status and predictions keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Module.Core.Models.GoogleMaps
{
    /// <summary>
    /// Answer of the Places autocomplete search.
    /// </summary>
    public class GooglePlaceAutoCompleteResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Stays null when the answer lacks "predictions"; nothing initializes it.
        /// </summary>
        [JsonProperty("predictions")]
        public List<GooglePlaceAutoCompletePrediction> AutoCompletePlaces { get; set; }
    }
}
