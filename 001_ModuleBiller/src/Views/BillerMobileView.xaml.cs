using Module.Biller.ViewModels;
using Module.Biller.Views.Templates;
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerMobileView : ContentPage
    {
        public BillerMobileView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removed before subscribing because this subscription is kept through OnDisappearing,
            // so each return to the page would otherwise add a duplicate handler. A page already
            // left has no BindingContext and ignores the number.
            MessagingCenter.Unsubscribe<ContactViewModel, string>(this, "SelectPhoneNumber");

            MessagingCenter.Subscribe<ContactViewModel, string>(this, "SelectPhoneNumber", (sender, arg) =>
            {
                var phoneViewModel = (BillerMobileViewModel)BindingContext;
                phoneViewModel?.PhoneSelectedCommand.Execute(arg);
            }, null);

            // Prepaid option taps are handled only while this page is visible.
            MessagingCenter.Subscribe<PrepaidOptionTemplate, Models.BillerItemViewModel>(this, "SelectPrepaidOption", (sender, arg) =>
            {
                var prepaidViewModel = (BillerMobileViewModel)BindingContext;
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
