using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syriria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// Code-behind for the start page; bindings such as Object.News resolve against the
        /// BindingContext that Prism's navigation supplies.
        /// </summary>
        public HomeView()
        {
            this.InitializeComponent();
        }
    }
}
