/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class WaitingPaymentView : ContentPage
    {
        public WaitingPaymentView()
        {
            InitializeComponent();
        }
    }
}
