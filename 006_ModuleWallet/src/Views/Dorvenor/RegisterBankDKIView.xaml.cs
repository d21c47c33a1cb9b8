/*
 * Code-behind for the bank DKI registration page; it just loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Dorvenor
{
    public partial class RegisterBankDKIView
    {
        public RegisterBankDKIView()
        {
            InitializeComponent();
        }
    }
}
