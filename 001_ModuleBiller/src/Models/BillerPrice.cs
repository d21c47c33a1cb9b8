/*
 * One price option of a biller, linked by BillerId, with an amount, a separate PriceTag, active
 * flag, description, and last editor and update time.
 */
using System;

namespace Module.Biller.Models
{
    public class BillerPrice
    {
        public int BillerId { get; set; }
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public decimal PriceTag { get; set; }
        public DateTime LastUpdated { get; set; }
        public string EditorId { get; set; }
        public bool IsActive { get; set; }
        public string Description { get; set; }
    }
}
