/*
 * Identifies a user's saved bank account by BankingId, together with a Key string.
 */
namespace Module.Wallet.Models
{
    public class RemoveBankingCommand
    {
        public string UserId { get;set;  }
        public int BankingId { get; set; }
        public string Key { get; set; }
    }
}
