/*
 * Describes one wallet transaction, linking user and wallet ids to lookup objects for type,
 * status, payment method and vendor. Amount is decimal and Debit is a separate flag. ApprovalTime
 * is a non-nullable DateTime, so it defaults to DateTime.MinValue when unset.
 */
using System;

namespace Module.Wallet.Models
{
    public class Transaction
    {
        public string TransactionId { get; set; }
        public string WalletId { get; set; }
        public string UserId { get; set; }
        public TransactionType TransactionType { get; set; }
        public string TransactionDetail { get; set; }
        public decimal Amount { get; set; }
        public DateTime TransactionTime { get; set; }
        public bool Debit { get; set; }
        public DateTime ApprovalTime { get; set; }
        public string ApprovedBy { get; set; }
        public string ApprovalNote { get; set; }
        public TransactionStatus TransactionStatus { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public Vendor Vendor { get; set; }
    }
}
