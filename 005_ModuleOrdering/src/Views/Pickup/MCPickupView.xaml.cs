/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Pickup
{
    public partial class MCPickupView : ContentPage
    {
        public MCPickupView()
        {
            InitializeComponent();
        }
    }
}
