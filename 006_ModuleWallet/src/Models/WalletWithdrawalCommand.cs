/*
 * Withdrawal request naming the user, the saved bank account by BankingId, the amount and a Key.
 */
namespace Module.Wallet.Models
{
    public class WalletWithdrawalCommand
    {
        public WalletWithdrawalCommand()
        {
        }

        public string UserId { get; set; }
        public int BankingId { get; set; }
        public decimal Amount { get; set; }
        public string Key { get; set; }
    }
}
