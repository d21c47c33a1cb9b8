/*
 * Code-behind for the page that picks a saved bank. It forwards template selections and
 * PinViewModel add confirmations to SelectBankingViewModel commands, and it needs BindingContext
 * to be that view model.
 */
using Module.Core.ViewModels;
using Module.Wallet.Models;
using Module.Wallet.ViewModels.Banking;
using Module.Wallet.Views.Templates;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Module.Wallet.Views.Banking
{
    public partial class SelectBankingView
    {
        public SelectBankingView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the old subscription first keeps repeated appearances from stacking
            // handlers for the same message.
            MessagingCenter.Unsubscribe<PinViewModel, string>(this, "BankingAdded");
            // Unlike the list page, the whole UserBanking object is passed on, not just its Id.
            MessagingCenter.Subscribe<BankingItemTemplate, UserBanking>(this, "SelectBanking",
                (sender, arg) =>
                {
                    ((SelectBankingViewModel) BindingContext).SelectBankCommand.Execute(arg);
                });
            MessagingCenter.Subscribe<PinViewModel, string>(this, "BankingAdded",
                (sender, arg) =>
                {
                    ((SelectBankingViewModel)BindingContext).BankAddedCommand.Execute(null);
                });
        }

        /// <summary>
        /// Only the selection subscription ends here; BankingAdded stays active until the next
        /// appearance replaces it.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<BankingItemTemplate, UserBanking>(this, "SelectBanking");
        }
    }
}
