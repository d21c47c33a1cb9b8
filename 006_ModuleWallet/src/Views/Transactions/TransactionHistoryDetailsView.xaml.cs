/*
 * Code-behind for the transaction detail page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Transactions
{
    public partial class TransactionHistoryDetailsView
    {
        public TransactionHistoryDetailsView()
        {
            InitializeComponent();
        }
    }
}
