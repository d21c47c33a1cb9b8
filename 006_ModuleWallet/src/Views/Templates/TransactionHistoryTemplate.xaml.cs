/*
 * Transaction row template that passes taps to TransactionHistoryView through MessagingCenter.
 */
using System;
using Xamarin.Forms;

namespace Module.Wallet.Views.Templates
{
    public partial class TransactionHistoryTemplate
    {
        public TransactionHistoryTemplate()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The cast exposes Parameter, the tap's command parameter, which the history page
            // reads to identify the transaction.
            var arg = (TappedEventArgs) e;
            MessagingCenter.Send(this, "ViewTransactionHistory", arg);
        }
    }
}
