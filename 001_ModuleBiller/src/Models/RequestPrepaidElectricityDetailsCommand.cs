/*
 * Body posted by GetPrepaidElectricityDetails: a vendor and the transaction id to look up.
 */
namespace Module.Biller.Models
{
    public class RequestPrepaidElectricityDetailsCommand
    {
        public string Vendor { get; set; }
        public string TrxId { get; set; }
    }
}
