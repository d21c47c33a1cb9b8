/*
 * Top-up request made of a user id, a decimal amount and a vendor name.
 */
namespace Module.Wallet.Models
{
    public class WalletTopupCommand
    {
        public WalletTopupCommand()
        {
        }

        public string UserId { get; set; }
        public decimal Amount { get; set; }
        public string VendorName { get; set; }
    }
}
