/*
 * Code-behind that only loads the XAML for the page Prism pairs with BillerPDAMViewModel.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class BillerPDAMView : ContentPage
    {
        public BillerPDAMView()
        {
            InitializeComponent();
        }
    }
}
