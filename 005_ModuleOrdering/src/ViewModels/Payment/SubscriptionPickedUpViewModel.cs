/*
 * Backs the screen confirming a subscription pickup; it keeps no state, and CloseCommand returns
 * to the root of the navigation stack.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class SubscriptionPickedUpViewModel : ViewModelBase
    {
        public SubscriptionPickedUpViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        /// <summary>
        /// Root navigation clears every page pushed during the pickup flow in one step.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            await CloseAsync();
        });

        private async Task CloseAsync()
        {
            await NavigationService.GoBackToRootAsync();
        }
    }
}
