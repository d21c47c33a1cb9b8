namespace Module.Core.Models.Location
{
    /// <summary>
    /// A site shown on the nearby maps (an MCP or an MP), with its label and address.
    /// </summary>
    public class Location
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
