/*
 * Body that PayPostpaidBPJSBill serializes to JSON. Its bill fields reuse the names of a
 * PostpaidViewModel result, alongside vendor, user, customer number and Key.
 */
namespace Module.Biller.Models
{
    public class RequestPostpaidBPJSPaymentCommand
    {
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
