/*
 * A view model for a waiting-for-payment screen whose only action returns the user to the
 * navigation root. The constructor passes all four services to the base class, and navigation
 * arrival is handed to the base unchanged.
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

namespace Module.Identity.ViewModels
{
    public class WaitingPaymentViewModel : ViewModelBase
    {
        public WaitingPaymentViewModel(INavigationService navigationService,
                                       ISettingsService settingsService,
                                       IDialogService dialogService,
                                       IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The getter builds a new Command on every read, so each binding gets a fresh instance
        /// that awaits CloseAsync.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await CloseAsync());

        /// <summary>
        /// Prism pops every page above the root of the current navigation stack.
        /// </summary>
        private async Task CloseAsync() => await NavigationService.GoBackToRootAsync();
    }
}
