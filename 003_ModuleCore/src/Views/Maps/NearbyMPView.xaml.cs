/*
 * Code-behind for NearbyMPView; it only loads the page's compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearbyMPView : ContentPage
    {
        public NearbyMPView()
        {
            InitializeComponent();
        }
    }
}
