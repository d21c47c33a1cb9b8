/*
 * Bill inquiry result returned by every postpaid lookup in BillerService, whether electricity,
 * Telkom, PDAM, mobile or BPJS. It carries customer data, fees, totals, the billing period, an
 * error message and a count of bills.
 */
using Module.Core.Extensions;

namespace Module.Biller.Models
{
    public class PostpaidViewModel
    {
        public string BillRefNo { get; set; }
        public string CustomerName { get; set; }
        public string CustomerRefNo { get; set; }
        public string MeterStandCubication { get; set; }
        public string Category { get; set; }
        public decimal AdminFee { get; set; }
        public decimal TotalInvoice { get; set; }
        public decimal PenaltyFee { get; set; }
        public decimal BillAmount { get; set; }
        public string BillPeriode { get; set; }
        /// <summary>
        /// Computed on every read by passing BillPeriode to the ToBillPeriode extension; nothing is
        /// stored, so it always follows BillPeriode.
        /// </summary>
        public string BillPeriodeString { get => BillPeriode.ToBillPeriode(); }
        public string ErrorMessage { get; set; }
        public int Bills { get; set; }
    }
}
