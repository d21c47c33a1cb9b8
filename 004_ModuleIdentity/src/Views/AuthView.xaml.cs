/*
 * Full-screen page shown without a navigation bar; InitializeComponent builds its layout.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class AuthView : ContentPage
    {
        public AuthView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

    }
}
