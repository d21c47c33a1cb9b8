/*
 * Full-screen page with no navigation bar; its appearing and disappearing overrides only call the
 * base methods, so InitializeComponent supplies everything.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class LoggingOutView : ContentPage
    {
        public LoggingOutView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }

}
