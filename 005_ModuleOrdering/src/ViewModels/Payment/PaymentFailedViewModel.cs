/*
 * Backs the failed-payment screen; its single close command goes back one page through the Prism
 * navigation service and keeps no state.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class PaymentFailedViewModel : ViewModelBase
    {
        public PaymentFailedViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }
        /// <summary>
        /// A new Command is built on each read of this property, and running it always goes back
        /// exactly one page.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
