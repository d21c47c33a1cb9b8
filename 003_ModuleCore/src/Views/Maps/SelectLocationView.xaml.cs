/*
 * Code-behind for SelectLocationView; it only loads the page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLocationView : ContentPage
    {
        public SelectLocationView()
        {
            InitializeComponent();
        }
    }
}
