/*
 * Body posted by PayPrepaidMobileBill, naming the company, product, vendor, user, customer number
 * and Key.
 */
namespace Module.Biller.Models
{
    public class RequestPrepaidMobilePaymentCommand
    {
        public string Company { get; set; }
        public string Product { get; set; }
        public string Vendor { get; set; }
        public string UserId { get; set; }
        public string CustomerNo { get; set; }
        public string Key { get; set; }
    }
}
