/*
 * Lookup entry pairing an integer Id with a status Name.
 */
namespace Module.Wallet.Models
{
    public class TransactionStatus
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
