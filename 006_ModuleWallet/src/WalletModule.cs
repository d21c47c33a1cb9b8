using Module.Wallet.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Wallet
{
    /// <summary>
    /// Prism module for the wallet screens; registering types and doing startup work are both left
    /// empty here.
    /// </summary>
    public class WalletModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
