/*
 * Page whose layout is built by InitializeComponent; the code-behind adds no logic.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class LoginView : ContentPage
    {
        public LoginView ()
        {           
            InitializeComponent ();
        }

        
    }
}
