namespace Module.Core.Models
{
    /// <summary>
    /// Content of a Syriria QR code, kept as JSON in the code itself. Name tells what the code is
    /// for ("DirectOrdering", "SubscriptionPickup") and Data carries its id.
    /// </summary>
    public class QRData
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }
}
