/*
 * Code-behind for the payment-success page, which hides the navigation bar before the XAML loads.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillPaymentSuccessView : ContentPage
    {
        public BillPaymentSuccessView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
