/*
 * Code-behind that only loads the XAML for the page Prism pairs with BillerBPJSViewModel.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerBPJSView : ContentPage
    {
        public BillerBPJSView()
        {
            InitializeComponent();
        }
    }
}
