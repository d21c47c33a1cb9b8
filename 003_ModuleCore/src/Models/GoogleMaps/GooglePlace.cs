namespace Module.Core.Models.GoogleMaps
{
    /// <summary>
    /// A place picked from the search, with its name, address and position.
    /// </summary>
    public class GooglePlace
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
