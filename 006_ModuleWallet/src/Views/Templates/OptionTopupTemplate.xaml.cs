/*
 * Top-up option template that reports a tap by broadcasting its own bound item.
 */
using System;
using Xamarin.Forms;

namespace Module.Wallet.Views.Templates
{
    public partial class OptionTopupTemplate
    {
        public OptionTopupTemplate()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // BindingContext is sent untyped, which matches the object-typed Navigate
            // subscriptions on the top-up pages.
            MessagingCenter.Send(this,"Navigate", BindingContext);
        }
    }
}
