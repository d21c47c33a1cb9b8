/*
 * Code-behind for the failed-payment page, which hides the navigation bar before the XAML loads.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillPaymentFailedView : ContentPage
    {
        public BillPaymentFailedView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
