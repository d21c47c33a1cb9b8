/*
 * Item template for one saved bank. Its button handlers broadcast the bound UserBanking through
 * MessagingCenter, and the banking pages subscribe with this template as the sender type.
 */
using System;
using Module.Wallet.Models;
using Xamarin.Forms;

namespace Module.Wallet.Views.Templates
{
    public partial class BankingItemTemplate
    {
        public BankingItemTemplate()
        {
            InitializeComponent();
        }

        public void Delete(object sender, EventArgs e)
        {
            // The cast needs an ImageButton sender whose BindingContext is a UserBanking; anything
            // else throws InvalidCastException.
            var item = (UserBanking) ((ImageButton) sender).BindingContext;
            MessagingCenter.Send(this, "DeleteBanking", item);
        }

        private void SelectBankingItem(object sender, EventArgs e)
        {
            // Here the sender must be a Button bound to a UserBanking.
            var item = (UserBanking) ((Button) sender).BindingContext;
            MessagingCenter.Send(this, "SelectBanking", item);
        }
    }
}
