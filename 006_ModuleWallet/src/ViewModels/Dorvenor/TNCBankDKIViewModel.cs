/*
 * Terms screen for DorveNor Pay. Agreeing pushes the registration page onto the current stack;
 * disagreeing records the refusal in settings and resets navigation to the main view.
 */
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.RedirectNavigation;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Identity.Services;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Dorvenor
{
    public class TNCBankDKIViewModel : ViewModelBase
    {
        public TNCBankDKIViewModel(
            IWalletService walletService,
            IIdentityService identityService, 
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
             : base(navigationService, dialogService, userService, settingsService)
        {
        }

        #region -----Commands-----
        public ICommand AgreeCommand => new Command(async () => await NavigationService.NavigateAsync("RegisterBankDKIView"));
        public ICommand DisagreeCommand => new Command(async () =>
        {
            // The flag is saved before navigating, so it is set even if the navigation does not
            // finish.
            SettingsService.IsDorvenorTNCDisagree = true;
            await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
        });
        #endregion
    }
}
