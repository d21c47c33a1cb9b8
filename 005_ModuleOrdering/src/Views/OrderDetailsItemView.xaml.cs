/*
 * Constructs this Xamarin.Forms page by loading its XAML layout in the constructor.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views
{
    public partial class OrderDetailsItemView : ContentPage
    {
        public OrderDetailsItemView()
        {
            InitializeComponent();
        }
    }
}
