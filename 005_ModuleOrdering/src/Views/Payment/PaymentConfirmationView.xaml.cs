/*
 * Constructs this Xamarin.Forms page by loading its XAML layout when it is created.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Payment
{
    public partial class PaymentConfirmationView : ContentPage
    {
        public PaymentConfirmationView()
        {
            InitializeComponent();
        }
    }
}
