/*
 * Backs the screen shown while a payment is processing; it holds no state, and its only action,
 * CloseCommand, returns to the root of the navigation stack and leaves the payment flow pages
 * behind.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class ProcessingPaymentViewModel : ViewModelBase
    {
        public ProcessingPaymentViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        /// <summary>
        /// Each read of this property creates a new Command wrapping CloseAsync.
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
