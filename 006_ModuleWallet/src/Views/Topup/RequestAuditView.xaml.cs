/*
 * Code-behind for the top-up audit request page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Topup
{
    public partial class RequestAuditView
    {
        public RequestAuditView()
        {
            InitializeComponent();
        }
    }
}
