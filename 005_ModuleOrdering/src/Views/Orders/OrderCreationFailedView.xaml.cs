/*
 * Constructs this Xamarin.Forms page by loading its XAML layout when it is created.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Orders
{
    public partial class OrderCreationFailedView : ContentPage
    {
        public OrderCreationFailedView()
        {
            InitializeComponent();
        }
    }
}
