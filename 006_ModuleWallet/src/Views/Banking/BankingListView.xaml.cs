/*
 * Code-behind for the saved-bank list page. It forwards messages to the BankingListViewModel
 * commands while the page is shown. Item templates send delete requests, and PinViewModel sends
 * add and delete confirmations. Each handler casts BindingContext, so the page must be bound to a
 * BankingListViewModel before any of these messages arrive.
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
    public partial class BankingListView
    {
        public BankingListView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unsubscribing first stops a second Subscribe on a later appearance from adding a
            // duplicate handler. Without it, one add or delete message would run its command
            // twice.
            MessagingCenter.Unsubscribe<PinViewModel, string>(this, "BankingAdded");
            MessagingCenter.Unsubscribe<PinViewModel, string>(this, "BankingDeleted");
            // The template sends the whole UserBanking, but the delete command receives only its
            // Id converted to a string.
            MessagingCenter.Subscribe<BankingItemTemplate, UserBanking>(this, "DeleteBanking",
                (sender, arg) =>
                {
                    ((BankingListViewModel) BindingContext).DeleteBankCommand.Execute(arg.Id.ToString());
                });
            MessagingCenter.Subscribe<PinViewModel, string>(this, "BankingAdded",
                (sender, arg) =>
                {
                    ((BankingListViewModel)BindingContext).BankAddedCommand.Execute(null);
                });            MessagingCenter.Subscribe<PinViewModel, string>(this, "BankingDeleted",
                (sender, arg) =>
                {
                    ((BankingListViewModel)BindingContext).BankDeletedCommand.Execute(null);
                });
        }

        /// <summary>
        /// Only DeleteBanking is removed here. The PIN confirmations stay registered while the page
        /// is hidden and are replaced the next time it appears.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<BankingItemTemplate, UserBanking>(this, "DeleteBanking");
        }
    }
}
