namespace Module.Ordering.Models
{
    /// <summary>
    /// Moves the user's pickup subscription to a new address.
    /// </summary>
    public class EditSubscriptionLocationCommand
    {
        public string Username { get; set; }
        public string Address { get; set; }
        public string AreaLevel1 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel4 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string UserId { get; set; }
    }
}
