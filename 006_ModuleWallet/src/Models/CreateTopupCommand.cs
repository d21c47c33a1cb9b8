/*
 * Holds one top-up creation request: user, transaction type, vendor, a free-form detail string and
 * a decimal amount.
 */
namespace Module.Wallet.Models
{
    public class CreateTopupCommand
    {
        public CreateTopupCommand()
        {
        }

        /// <summary>
        /// Copies arguments unchanged; nothing here rejects a zero or negative amount or null
        /// strings.
        /// </summary>
        public CreateTopupCommand(string userId, string transactionType, string vendor, string transactionDetail, decimal amount) : this()
        {
            UserId = userId;
            TransactionType = transactionType;
            Vendor = vendor;
            TransactionDetail = transactionDetail;
            Amount = amount;
        }

        public string UserId { get; set; }
        public string TransactionType { get; set; }
        public string Vendor { get; set; }
        public string TransactionDetail { get; set; }
        public decimal Amount { get; set; }
    }
}
