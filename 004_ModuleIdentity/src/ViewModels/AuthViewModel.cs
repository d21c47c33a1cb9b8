/*
 * Backs the entry screen that offers a choice between signing in and registering. Each command
 * only navigates to the login or registration page, and each Command object is created anew every
 * time the view reads the property.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using Module.Core.Services.Dialog;
using Module.Core.Models.User;
using Module.Core.ViewModels.Base;
using Module.Core.Services.User;
using System.Threading.Tasks;
using Prism;
using Xamarin.Essentials;
using Module.Core.Resources.Strings;
using System;
using Module.Core.Resources.Fonts;
using Module.Core.Services.Settings;

namespace Module.Identity.ViewModels
{
    public class AuthViewModel : ViewModelBase
    {
        #region -- Constructor --
        public AuthViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {

        }
        #endregion

        #region -- Public Properties --
        public ICommand SignInCommand => new Command(async () => await SignInAsync());
        public ICommand RegisterCommand => new Command(async () => await RegisterAsync());
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// This is a relative navigation, so LoginView is pushed onto the current stack under the
        /// name registered in the identity module.
        /// </summary>
        private async Task SignInAsync()
        {
            await NavigationService.NavigateAsync("LoginView");
        }
        private async Task RegisterAsync()
        {
            await NavigationService.NavigateAsync("RegisterView");
        }
        #endregion
    }
}
