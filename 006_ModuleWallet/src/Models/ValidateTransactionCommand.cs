/*
 * Carries one approval decision: who approves which transaction, with note, type and status all
 * passed as strings.
 */
namespace Module.Wallet.Models
{
    public class ValidateTransactionCommand
    {
        public ValidateTransactionCommand()
        {
        }

        /// <summary>
        /// approvalNote is the third parameter, before transactionId, while the assignments and
        /// properties list the id first, so a positional call must pass the note before the id.
        /// </summary>
        public ValidateTransactionCommand(string userId, string approverId, string approvalNote, string transactionId, string transactionType, string transactionStatus) : this()
        {
            UserId = userId;
            ApproverId = approverId;
            TransactionId = transactionId;
            TransactionType = transactionType;
            ApprovalNote = approvalNote;
            TransactionStatus = transactionStatus;
        }

        public string UserId { get; set; }
        public string ApproverId { get; set; }
        public string ApprovalNote { get; set; }
        public string TransactionId { get; set; }
        public string TransactionType { get; set; }
        public string TransactionStatus { get; set; }
    }
}
