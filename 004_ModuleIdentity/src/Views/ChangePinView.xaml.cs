/*
 * Page whose content is built by InitializeComponent; the code-behind adds no logic.
 */
using Xamarin.Forms;

namespace Module.Identity.Views
{
    public partial class ChangePinView : ContentPage
    {
        public ChangePinView()
        {
            InitializeComponent();
        }
    }
}
