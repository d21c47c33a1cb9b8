using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Core.Views
{
    /// <summary>
    /// Page for WebViewModel, reached with the navigation name "WebView".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebView : ContentPage
    {
        public WebView()
        {
            InitializeComponent();
        }
    }
}
