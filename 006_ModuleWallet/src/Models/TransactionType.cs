/*
 * Lookup entry pairing an integer Id with a type Name.
 */
namespace Module.Wallet.Models
{
    public class TransactionType
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
