/*
 * Receipt returned by the prepaid electricity payment and details calls, with transaction id,
 * customer and meter data, category, paid amount and Token; KWh is kept as text.
 */
namespace Module.Biller.Models
{
    public class PLNPrepaidResponseViewModel
    {
        public string TransactionId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerRefNo { get; set; }
        public string MeterNumber { get; set; }
        public string Category { get; set; }
        public decimal PaidAmount { get; set; }
        public string Token { get; set; }
        public string KWh { get; set; }
    }
}
