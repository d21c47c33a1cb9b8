/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Orders
{
    public partial class OrderCompletedView : ContentPage
    {
        public OrderCompletedView()
        {
            InitializeComponent();
        }
    }
}
