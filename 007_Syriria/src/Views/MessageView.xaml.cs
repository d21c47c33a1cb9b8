/*
 * Code-behind for a XAML page that only loads its compiled layout and adds no behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syriria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageView : ContentPage
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
