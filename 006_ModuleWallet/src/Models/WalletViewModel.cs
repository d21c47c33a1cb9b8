/*
 * Display state of one wallet: provider, linked, main and error flags, a message and a decimal
 * balance.
 */
namespace Module.Wallet.Models
{
    public class WalletViewModel
    {
        public string Provider { get; set; }
        public bool IsLinked { get; set; }
        public bool IsMain { get; set; }
        public bool IsError { get; set; }
        public string Message { get; set; }
        public decimal Balance{ get; set; }
    }
}
