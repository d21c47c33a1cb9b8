/*
 * Template for one instruction step; it only loads its XAML.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Module.Wallet.Views.Templates
{
    public partial class StepInstructionTemplate
    {
        public StepInstructionTemplate()
        {
            InitializeComponent();
        }
    }
}
