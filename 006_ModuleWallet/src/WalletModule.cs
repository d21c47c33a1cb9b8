/*
 * Adds the wallet, banking, top-up, withdrawal and transaction screens to Prism. RegisterTypes
 * pairs fourteen views with their view models so that navigation can reach each one by name.
 * OnInitialized does nothing.
 */
using Module.Wallet.ViewModels;
using Module.Wallet.ViewModels.Banking;
using Module.Wallet.ViewModels.Dorvenor;
using Module.Wallet.ViewModels.Topup;
using Module.Wallet.ViewModels.Transactions;
using Module.Wallet.ViewModels.Withdrawal;
using Module.Wallet.Views;
using Module.Wallet.Views.Banking;
using Module.Wallet.Views.Dorvenor;
using Module.Wallet.Views.Topup;
using Module.Wallet.Views.Transactions;
using Module.Wallet.Views.Withdrawal;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Wallet
{
    /// <summary>
    /// Prism module for the wallet screens; it registers its views for navigation and does no
    /// startup work.
    /// </summary>
    public class WalletModule : IModule
    {
        /// <summary>
        /// Empty because registration in RegisterTypes is the only setup the module needs.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, each entry's navigation key is the view's class name; for
            // example, "TNCBankDKIView" is the key WalletListViewModel uses to open the
            // DorvenorPay terms page.
            containerRegistry.RegisterForNavigation<WalletListView, WalletListViewModel>();
            containerRegistry.RegisterForNavigation<TNCBankDKIView, TNCBankDKIViewModel>();
            containerRegistry.RegisterForNavigation<RegisterBankDKIView, RegisterBankDKIViewModel>();
            containerRegistry.RegisterForNavigation<SelectWalletView, SelectWalletViewModel>();
            containerRegistry.RegisterForNavigation<SelectMethodView, SelectMethodViewModel>();
            containerRegistry.RegisterForNavigation<InstructionView, InstructionViewModel>();
            containerRegistry.RegisterForNavigation<RequestAuditView, RequestAuditViewModel>();
            containerRegistry.RegisterForNavigation<BankingListView, BankingListViewModel>();
            containerRegistry.RegisterForNavigation<AddBankingView, AddBankingViewModel>();
            containerRegistry.RegisterForNavigation<SelectBankingView, SelectBankingViewModel>();
            containerRegistry.RegisterForNavigation<RequestWithdrawalView, RequestWithdrawalViewModel>();
            containerRegistry.RegisterForNavigation<WithdrawalRequestedView, WithdrawalRequestedViewModel>();
            containerRegistry.RegisterForNavigation<TransactionHistoryView, TransactionHistoryViewModel>();
            containerRegistry.RegisterForNavigation<TransactionHistoryDetailsView, TransactionHistoryDetailsViewModel>();
        }
    }
}
