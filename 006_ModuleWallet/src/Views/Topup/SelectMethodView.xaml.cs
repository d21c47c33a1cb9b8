/*
 * Code-behind for choosing a top-up method. While the page is shown, Navigate messages from
 * OptionTopupTemplate are sent to SelectMethodViewModel.NavigateCommand with the tapped item as
 * the parameter.
 */
using Module.Wallet.ViewModels.Topup;
using Module.Wallet.Views.Templates;
using Xamarin.Forms;

namespace Module.Wallet.Views.Topup
{
    public partial class SelectMethodView
    {
        public SelectMethodView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SelectWalletView listens for the same message, so which page reacts depends on which
            // one is between appearing and disappearing.
            MessagingCenter.Subscribe<OptionTopupTemplate, object>(this, "Navigate",
                (sender, arg) =>
                {
                    ((SelectMethodViewModel)BindingContext).NavigateCommand.Execute(arg);
                });
        }

        /// <summary>
        /// Removing the handler here stops taps from driving this view model while another page is
        /// showing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<OptionTopupTemplate, object>(this, "Navigate");
        }
    }
}
