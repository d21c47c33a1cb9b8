/*
 * Registration page that gives FirstNameEntry keyboard focus each time it appears, so typing
 * starts there.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class RegisterView : ContentPage
    {        
        public RegisterView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FirstNameEntry.Focus();
        }
    }
}
