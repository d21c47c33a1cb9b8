/*
 * Code-behind for transaction history. While visible, it turns taps from
 * TransactionHistoryTemplate into calls to ViewTransactionDetailsCommand on the bound
 * TransactionHistoryViewModel.
 */
using Module.Wallet.ViewModels.Transactions;
using Module.Wallet.Views.Templates;
using Xamarin.Forms;

namespace Module.Wallet.Views.Transactions
{
    public partial class TransactionHistoryView
    {
        public TransactionHistoryView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The tap's Parameter is converted with ToString before it is passed on, so a tap
            // without a parameter throws NullReferenceException.
            MessagingCenter.Subscribe<TransactionHistoryTemplate, TappedEventArgs>(this, "ViewTransactionHistory",
                (sender, arg) =>
                {
                    ((TransactionHistoryViewModel)BindingContext).ViewTransactionDetailsCommand.Execute(arg.Parameter.ToString());
                });
        }

        /// <summary>
        /// The subscription lives only while the page is shown.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<TransactionHistoryTemplate, TappedEventArgs>(this, "ViewTransactionHistory");
        }
    }
}
