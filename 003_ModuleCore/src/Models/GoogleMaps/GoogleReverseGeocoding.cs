using System.Collections.Generic;

namespace Module.Core.Models.GoogleMaps
{
    /// <summary>
    /// The place found at a point: the best match's address, administrative areas (level 1 is the
    /// province, 2 the city or regency, 3 the district, 4 the village) and position, plus every
    /// match the geocoder returned in AreaResults.
    /// </summary>
    public class GoogleReverseGeocoding
    {
        public GoogleReverseGeocoding()
        {
            AreaResults = new List<AreaResult>();
        }

        public string Address { get; set; }
        public string AreaLevel1 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel4 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public IEnumerable<AreaResult> AreaResults { get; set; }

        /// <summary>
        /// One match of the geocoder, with its own address, areas and position.
        /// </summary>
        public class AreaResult
        {
            public string Address { get; set; }
            public string AreaLevel1 { get; set; }
            public string AreaLevel2 { get; set; }
            public string AreaLevel3 { get; set; }
            public string AreaLevel4 { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
    }
}
