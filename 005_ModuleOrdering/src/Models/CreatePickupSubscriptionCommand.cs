namespace Module.Ordering.Models
{
    /// <summary>
    /// Subscribes the payer to regular pickups at the given address, paid with the PIN.
    /// </summary>
    public class CreatePickupSubscriptionCommand
    {
        public bool IsRecurringPayment { get; set; }
        public string Username { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string AreaLevel1 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel4 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string PayerId { get; set; }
        public string Pin { get; set; }
    }
}
