/*
 * A user's saved bank account tied to a wallet and a Vendor object, with account number, owner
 * name and an IsEditMode flag.
 */
namespace Module.Wallet.Models
{
    public class UserBanking
    {
        public int Id { get; set; }
        public string WalletId { get; set; }
        public string UserId { get; set; }
        public Vendor Vendor { get; set; }
        public string AccountNumber { get; set; }
        public string OwnerName { get; set; }
        public bool IsEditMode { get; set; }
    }
}
