namespace Module.Ordering.Models
{
    /// <summary>
    /// Pickup subscriber near a mobile collector, shown as a pin and a list row.
    /// </summary>
    public class SubscriptionViewModel
    {
        public string Phone { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
