/*
 * Body posted by PayPrepaidElectricityBill, naming the product, vendor, user, customer number and
 * Key.
 */
namespace Module.Biller.Models
{
    public class RequestPrepaidElectricityPaymentCommand
    {
        public string Product { get; set; }
        public string Vendor { get; set; }
        public string UserId { get; set; }
        public string CustomerNo { get; set; }
        public string Key { get; set; }
    }
}
