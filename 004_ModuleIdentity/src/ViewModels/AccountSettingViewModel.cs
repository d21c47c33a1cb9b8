/*
 * Backs the account settings screen. Each time the page becomes active, it copies the signed-in
 * user's data and the "account" menu entries from the settings service into bindable properties.
 * The IsActive setter, which Prism sets as the page is activated or deactivated, raises
 * IsActiveChanged only on activation. The handler wired in the constructor then reloads the data,
 * so the screen refreshes every time it is shown. Commands let the view sign out through the
 * logging-out page, open external links and follow menu entries.
 */
using Module.Core.Models.Menu;
using Module.Core.Models.User;
using Module.Core.Resources.Strings;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Menu = Module.Core.Models.Menu.Menu;

namespace Module.Identity.ViewModels
{
    public class AccountSettingViewModel : ViewModelBase, Prism.IActiveAware
    {
        private UserInfo _userInfo;
        private bool _isActive;
        private IEnumerable<Menu> _menus;

        public event EventHandler IsActiveChanged;

        public AccountSettingViewModel(INavigationService navigationService,
        ISettingsService settingsService, IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            // Subscribing to its own event turns every activation into a reload of UserInfos and
            // Menus.
            IsActiveChanged += AccountSettingViewModel_IsActiveChanged;
        }

        private void AccountSettingViewModel_IsActiveChanged(object sender, EventArgs e)
        {
            // When AuthData is null, nothing is reloaded and the previously bound values stay in
            // place.
            if (SettingsService.AuthData != null)
            {
                UserInfos = SettingsService.AuthData;
                Menus = SettingsService.Menu["account"];
            }
        }
        public UserInfo UserInfos
        {
            get { return _userInfo; }
            set
            {
                _userInfo = value;
                RaisePropertyChanged(() => UserInfos);
            }
        }
        public IEnumerable<Menu> Menus
        {
            get { return _menus; }
            set
            {
                _menus = value;
                RaisePropertyChanged(() => Menus);
            }
        }

        public ICommand SignOutCommand
        {
            get
            {
                // A new Command is built on each read of the property. Signing out here only
                // navigates to LoggingOutView.
                return new Command(async () => await LogoutAsync());
            }
        }

        public ICommand OpenLinkCommand
        {
            get
            {
                // The string must be an absolute URI, since new Uri(url) throws otherwise. The
                // task from TryOpenAsync is not awaited.
                return new Command<string>((url) => Launcher.TryOpenAsync(new Uri(url)));
            }
        }
        public ICommand NavigateCommand
        {
            get
            {
                return new Command<Menu>(async (menu) =>
                {
                    // The change-PIN menu entry is redirected to a credential check page, which
                    // receives the user's phone number as "phone". Every other entry navigates
                    // straight to its own location, with its data.
                    if (menu.MenuUrl == "Page/ChangePinView")
                    {
                        var page = new NavigationParameters();
                        page.Add("phone", UserInfos.PhoneNumber);
                        await NavigationService.NavigateAsync("ChangePinVerifyCredView", page);
                    }
                    else
                        await NavigationService.NavigateAsync(menu.MenuData.Location, new NavigationParameters { { "data", menu.MenuData.Data } });
                });
            }
        }

        private async Task LogoutAsync()
        {
            await NavigationService.NavigateAsync("LoggingOutView");
        }
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
                // The event fires only when the value is set to true, so deactivation triggers no
                // reload. The property-changed notification is raised in both cases.
                if (IsActiveChanged != null)
                {
                    if (IsActive)
                        IsActiveChanged(this, EventArgs.Empty);
                }

            }
        }
    }
}
