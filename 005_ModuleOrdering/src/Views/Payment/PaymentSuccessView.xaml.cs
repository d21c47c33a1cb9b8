/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Payment
{
    public partial class PaymentSuccessView : ContentPage
    {
        public PaymentSuccessView()
        {
            InitializeComponent();
        }
    }
}
