/*
 * Code-behind for the page that adds a banking entry; it only builds its XAML layout.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Banking
{
    public partial class AddBankingView
    {
        public AddBankingView()
        {
            InitializeComponent();
        }
    }
}
