/*
 * One purchasable item of a biller company: code, names, decimal price and an active flag.
 */
namespace Module.Biller.Models
{
    public class BillerItemViewModel
    {
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public decimal PriceTag { get; set; }
        public bool IsActive { get; set; }
    }
}
