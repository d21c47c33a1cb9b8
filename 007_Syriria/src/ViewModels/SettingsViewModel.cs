/*
 * Lists settings rows and opens the page a tapped row names. The rows are reloaded from
 * SettingsMenuMock.Fetch on every navigation to this page, not taken from the account menu that
 * AppMenuData builds.
 */
using Module.Core.Constants;
using Module.Core.Mocks.Menu;
using Module.Core.Models;
using Module.Core.Models.Menu;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Core.Views;
using Prism.Navigation;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Menu = Module.Core.Models.Menu.Menu;

namespace Syriria.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private IEnumerable<Menu> _menus;

        public IEnumerable<Menu> Menus
        {
            get => _menus;
            set
            {
                _menus = value;
                RaisePropertyChanged(() => Menus);
            }
        }

        /// <summary>
        /// Opens the page a row names, with the row's data as "data".
        /// </summary>
        public ICommand NavigateCommand => new Command<Menu>(async (menu) =>
            await NavigationService.NavigateAsync(menu.MenuData.Location, new NavigationParameters { { "data", menu.MenuData.Data } }));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Reassigning on each arrival raises PropertyChanged, so the list is rebound even when
            // nothing changed.
            Menus = SettingsMenuMock.Fetch();
        }

        /// <summary>
        /// Nothing is loaded here; Menus stays null until OnNavigatedTo runs.
        /// </summary>
        public SettingsViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }
    }
}
