using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerPrepaidElectricityPaidView : ContentPage
    {
        /// <summary>
        /// Result screen shown without the navigation bar, so no bar back button.
        /// </summary>
        public BillerPrepaidElectricityPaidView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
