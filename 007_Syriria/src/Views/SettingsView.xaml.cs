using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syriria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            // The markup binds Menus but sets no view model, so BindingContext must come from
            // elsewhere.
            InitializeComponent();
        }
    }
}
