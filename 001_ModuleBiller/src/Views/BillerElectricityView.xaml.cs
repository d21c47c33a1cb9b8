/*
 * Relays taps on prepaid option templates to this page's view model while the page is on screen.
 * OnAppearing subscribes to "SelectPrepaidOption" and OnDisappearing removes the subscription, so
 * a page that has been left stops reacting.
 */
using Module.Biller.ViewModels;
using Module.Biller.Views.Templates;
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerElectricityView : ContentPage
    {
        public BillerElectricityView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext is read when the message arrives, and the selected
            // BillerItemViewModel is passed unchanged to SelectBillOptionCommand.
            MessagingCenter.Subscribe<PrepaidOptionTemplate, Models.BillerItemViewModel>(this, "SelectPrepaidOption", (sender, arg) =>
            {
                var prepaidViewModel = (BillerElectricityViewModel)BindingContext;
                prepaidViewModel.SelectBillOptionCommand.Execute(arg);
            }, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<PrepaidOptionTemplate, Models.BillerItemViewModel>(this, "SelectPrepaidOption");
        }
    }
}
