using Xamarin.Forms;

namespace Syriria.Views
{
    /// <summary>
    /// The signed-in shell: Home, History, Scan QR (the middle tab), Message and Account.
    /// </summary>
    public partial class MainView : TabbedPage
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
