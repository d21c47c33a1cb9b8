using Module.Core.Models.Menu;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
using Menu = Module.Core.Models.Menu.Menu;

namespace Module.Biller.ViewModels
{
    public class BillersViewModel : ViewModelBase
    {
        public BillersViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }

        /// <summary>
        /// Each menu item carries its own target (MenuData.Location) and payload (MenuData.Data,
        /// passed as "data"), so a new bill type needs no change here.
        /// The parameter must be a non-null Menu.
        /// </summary>
        public ICommand NavigateCommand => new Command<Menu>(async (menu) =>
        {
            await NavigationService.NavigateAsync($"{menu.MenuData.Location}", new NavigationParameters { { "data", menu.MenuData.Data } });
        });
    }
}
