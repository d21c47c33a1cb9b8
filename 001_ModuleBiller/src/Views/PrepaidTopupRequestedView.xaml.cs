/*
 * Code-behind that only loads the XAML for the page Prism pairs with
 * PrepaidTopupRequestedViewModel.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class PrepaidTopupRequestedView : ContentPage
    {
        public PrepaidTopupRequestedView()
        {
            InitializeComponent();
        }
    }
}
