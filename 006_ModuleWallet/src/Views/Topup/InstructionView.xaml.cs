/*
 * Code-behind for the top-up instruction page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Module.Wallet.Views.Topup
{
    public partial class InstructionView
    {
        public InstructionView()
        {
            InitializeComponent();
        }
    }
}
