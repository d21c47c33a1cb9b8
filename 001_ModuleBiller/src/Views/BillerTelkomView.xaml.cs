/*
 * Code-behind that only loads the XAML for the page Prism pairs with BillerTelkomViewModel.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerTelkomView : ContentPage
    {
        public BillerTelkomView()
        {
            InitializeComponent();
        }
    }
}
