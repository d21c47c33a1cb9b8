/*
 * Lookup entry pairing an integer Id with a display Name.
 */
namespace Module.Wallet.Models
{
    public class PaymentMethod
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public PaymentMethod()
        {
        }
    }
}
