/*
 * Code-behind for the processing page, which hides the navigation bar before the XAML loads.
 */
using Xamarin.Forms;

namespace Module.Biller.Views
{
    public partial class ProcessingBillView : ContentPage
    {
        public ProcessingBillView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
