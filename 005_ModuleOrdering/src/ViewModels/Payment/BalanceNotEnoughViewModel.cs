/*
 * Backs a screen shown when the balance is too low to pay; its only action returns to the previous
 * page through the Prism navigation service.
 */
using Module.Core.Models.SignalR;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Ordering.ViewModels.Payment
{
    public class BalanceNotEnoughViewModel : ViewModelBase
    {
        public BalanceNotEnoughViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }
        /// <summary>
        /// The getter builds a new Command on every read, so each binding query gets a fresh
        /// instance that runs CloseAsync.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
