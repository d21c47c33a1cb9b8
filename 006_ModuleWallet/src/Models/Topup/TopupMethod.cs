/*
 * One payment method in a group, holding its single TopupStep of instructions.
 */
namespace Module.Wallet.Models.Topup
{
    public class TopupMethod
    {
        public string Name { get; set; }
        public string ImageUri { get; set; }
        public TopupStep TopupStep { get; set; }
    }
}
