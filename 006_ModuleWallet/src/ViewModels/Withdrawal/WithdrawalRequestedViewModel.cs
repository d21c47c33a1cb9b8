/*
 * Backs the page shown after a withdrawal request, whose only command, CloseCommand, returns to
 * the root page of the navigation stack.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Withdrawal
{
    public class WithdrawalRequestedViewModel : ViewModelBase
    {
        public WithdrawalRequestedViewModel(
           INavigationService navigationService,
           ISettingsService settingsService,
           IDialogService dialogService,
           IUserService userService)
           : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public ICommand CloseCommand => new Command(async () => await CloseAsync());

        private async Task CloseAsync()
        {
            // Returns to the root instead of one page back, so every page pushed on top of the
            // root is left behind.
            await this.NavigationService.GoBackToRootAsync();
        }
    }
}
