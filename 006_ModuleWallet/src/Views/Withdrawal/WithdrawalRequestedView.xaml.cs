/*
 * Code-behind for the withdrawal confirmation page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Withdrawal
{
    public partial class WithdrawalRequestedView
    {
        public WithdrawalRequestedView()
        {
            InitializeComponent();
        }
    }
}
