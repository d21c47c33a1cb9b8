/*
 * Pairs a user id and transaction id with detail text and an ImageBase image for one top-up audit
 * request.
 */
using Module.Core.Models;

namespace Module.Wallet.Models
{
    public class WalletRequestTopupAuditCommand
    {
        public WalletRequestTopupAuditCommand()
        {
        }

        public string UserId { get; set; }
        public string TrxId { get; set; }
        public string TrxDetails { get; set; }
        public ImageBase Image { get; set; }
    }
}
