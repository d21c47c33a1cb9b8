/*
 * Code-behind for UnderConstructionView; it only loads the page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnderConstructionView : ContentPage
    {
        public UnderConstructionView()
        {
            InitializeComponent();
        }
    }
}
