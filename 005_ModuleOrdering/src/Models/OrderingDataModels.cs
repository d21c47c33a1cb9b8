namespace Module.Ordering.Models
{
    /// <summary>
    /// Serialised as the body of the direct-order confirmation POST. Property names become the JSON
    /// keys.
    /// </summary>
    public class ConfirmDirectOrderCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfirmDirectOrderCommand() 
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfirmDirectOrderCommand(
            int orderId,
            string paymentMethod,
            string areaLevel1, 
            string areaLevel2,   
            string areaLevel3,   
            string areaLevel4,
            double latitude, 
            double longitude,
            string pin,
            string payerUsername = "",
            string payerId = "")
            : this()
        {
            // The optional payer fields default to "" rather than null, so they are sent as empty
            // strings instead of JSON null.
            OrderId = orderId;
            PaymentMethod = paymentMethod;
            AreaLevel1 = areaLevel1; 
		    AreaLevel2 = areaLevel2;
		    AreaLevel3 = areaLevel3;
            AreaLevel4 = areaLevel4;
            Latitude = latitude;
            Longitude= longitude;
            Pin = pin;
            PayerUsername = payerUsername;
            PayerId = payerId;
        }

        /// <summary>
        /// Order id
        /// </summary>
        public int OrderId { get; set; }

        /// <summary>
        /// Payment Method
        /// </summary>
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Seller Area Level 1
        /// </summary>
        public string AreaLevel1 { get; set; }
        
        /// <summary>
        /// Seller Area Level 2
        /// </summary>
        public string AreaLevel2 { get; set; }
        
        /// <summary>
        /// Seller Area Level 3
        /// </summary>
        public string AreaLevel3 { get; set; }
        
        /// <summary>
        /// Seller Area Level 4
        /// </summary>
        public string AreaLevel4 { get; set; }
        
        /// <summary>
        /// Seller Latitude
        /// </summary>
        public double Latitude { get; set; }
        
        /// <summary>
        /// Seller Longitude
        /// </summary>
        public double Longitude { get; set; }
        
        /// <summary>
        /// Seller PIN
        /// </summary>
        public string Pin { get; set; }

        /// <summary>
        /// Payer Id
        /// </summary>
        public string PayerId { get; set; }
        
        /// <summary>
        /// Username
        /// </summary>
        public string PayerUsername { get; set; }
    }
    
    /// <summary>
    /// The levels are ordered from smallest to largest area: level 1 is the barangay, level 2 the
    /// city and level 3 the province.
    /// </summary>
    public class CoverageSubscriptionPickupViewModel
    {
        /// <summary>
        /// Barangay Name
        /// </summary>
        public string AreaLevel1 { get; set; }
        
        /// <summary>
        /// City Name
        /// </summary>
        public string AreaLevel2 { get; set; }
        
        /// <summary>
        /// Province Name
        /// </summary>
        public string AreaLevel3 { get; set; }
    }
    
    /// <summary>
    /// Body for picking up a subscription. It pairs a subscription setting id with the collector's
    /// user id.
    /// </summary>
    public class CreatePickupHistoryCommand
    {
        /// <summary>
        /// Subscription setting id
        /// </summary>
        public int SubscriptionSettingId { get; set; }
        
        /// <summary>
        /// MC user id
        /// </summary>
        public string MCUserId { get; set; }
    }
}
