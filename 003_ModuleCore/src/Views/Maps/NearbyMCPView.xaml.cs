/*
 * Code-behind for NearbyMCPView; it only loads the page's compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearbyMCPView : ContentPage
    {
        public NearbyMCPView()
        {
            InitializeComponent();
        }
    }
}
