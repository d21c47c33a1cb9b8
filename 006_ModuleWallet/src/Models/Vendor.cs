/*
 * Lookup entry with an integer Id, a short Name and a FullName.
 */
namespace Module.Wallet.Models
{
    public class Vendor
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string FullName { get; set; }
    }
}
