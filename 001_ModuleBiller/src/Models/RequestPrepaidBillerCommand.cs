/*
 * Prepaid purchase request that names the biller and price option by integer ids, plus payment
 * method, target account, vendor, user and Key.
 */
namespace Module.Biller.Models
{
    public class RequestPrepaidBillerCommand
    {
        public string UserId { get; set; }
        public int BillerId { get; set; }
        public int BillerPriceId { get; set; }
        public string PaymentMethod { get; set; }
        public string Key { get; set; }
        public string Vendor { get; set; }
        public string TargetAccount { get; set; }
    }
}
