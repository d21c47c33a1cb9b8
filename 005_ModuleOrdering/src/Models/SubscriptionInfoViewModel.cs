using System;

namespace Module.Ordering.Models
{
    /// <summary>
    /// State of a user's pickup subscription; ValidTillDate is in UTC.
    /// </summary>
    public class SubscriptionInfoViewModel
    {
        public string UserId { get; set; }
        public bool IsAutoPayment { get; set; }
        public DateTime ValidTillDate { get; set; }
    }
}
