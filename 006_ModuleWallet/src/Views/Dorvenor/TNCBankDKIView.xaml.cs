/*
 * Code-behind for the bank DKI terms page; it just loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Dorvenor
{
    public partial class TNCBankDKIView
    {
        public TNCBankDKIView()
        {
            InitializeComponent();
        }
    }
}
