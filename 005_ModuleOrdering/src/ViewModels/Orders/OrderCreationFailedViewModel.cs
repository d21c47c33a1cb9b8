/*
 * Backs the screen shown when an order could not be created. Its only action performs an absolute
 * navigation that replaces the navigation stack with the main view.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderCreationFailedViewModel : ViewModelBase
    {

        public OrderCreationFailedViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {

        }

        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            await NavigationService.NavigateAsync($"/{nameof(Core.Views.CustomNavigationView)}/MainView");
        }
    }
}
