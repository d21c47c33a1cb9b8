/*
 * Body that PayPostpaidMobileBill serializes to JSON. It has the same bill fields as the other
 * postpaid commands and adds Company and Product to identify the mobile operator's product.
 */
namespace Module.Biller.Models
{
    public class RequestPostpaidMobilePaymentCommand
    {
        public string Company { get; set; }
        public string Product { get; set; }
        public string Vendor { get; set; }
        public string UserId { get; set; }
        public string CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public string CustomerRefNo { get; set; }
        public decimal AdminFee { get; set; }
        public decimal TotalInvoice { get; set; }
        public decimal BillAmount { get; set; }
        public string BillPeriode { get; set; }
        public string Key { get; set; }
    }
}
