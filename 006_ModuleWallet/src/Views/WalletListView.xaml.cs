/*
 * Code-behind for the wallet list page, which shows without a navigation bar.
 */
using System.Runtime.CompilerServices;
using Module.Wallet.ViewModels;
using Xamarin.Forms;

namespace Module.Wallet.Views
{
    public partial class WalletListView
    {
        public WalletListView()
        {
            // The flag is set before the layout loads, so the bar is already hidden when the page
            // is first shown.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
