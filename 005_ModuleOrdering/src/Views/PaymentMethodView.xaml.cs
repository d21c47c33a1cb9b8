/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views
{
    public partial class PaymentMethodView : ContentPage
    {
        public PaymentMethodView()
        {
            InitializeComponent();
        }
    }
}
