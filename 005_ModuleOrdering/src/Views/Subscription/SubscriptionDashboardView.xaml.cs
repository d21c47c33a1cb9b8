/*
 * Constructs this Xamarin.Forms page by loading its XAML layout when it is created.
 */
using Xamarin.Forms;

namespace Module.Ordering.Views.Subscription
{
    public partial class SubscriptionDashboardView : ContentPage
    {
        public SubscriptionDashboardView()
        {
            InitializeComponent();
        }
    }
}
