/*
 * Signs the user out. On every arrival at the page, it builds an end-session URL from the stored
 * ID token into LoginUrl. NavigateCommand receives each visited URL and decodes it. When the
 * decoded URL equals the identity base endpoint plus "/" or equals the logout callback, it clears
 * the stored tokens and user data, resets notification tags to "default", builds a fresh
 * authorization request and resets navigation to AuthView. Any other URL only toggles IsBusy.
 */
using Module.Core;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Identity.Services;
using Prism.Navigation;
using Module.Core.Models.User;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Identity.ViewModels
{
    public class LoggingOutViewModel : ViewModelBase
    {
        private string _authUrl;
        private bool _isLogin;
        private LoginDeviceViewModel _viewmodel;
        private readonly IIdentityService _identityService;

        public LoggingOutViewModel(INavigationService navigationService,
            IIdentityService identityService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService: navigationService, dialogService, userService, settingsService)
        {
            _identityService = identityService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs on every arrival, including a return from another page, so the logout URL is
            // rebuilt each time.
            Logout();
        }

        public LoginDeviceViewModel ViewModel
        {
            get => _viewmodel;
            set
            {
                _viewmodel = value;
                RaisePropertyChanged(() => ViewModel);
            }
        }

        public string LoginUrl
        {
            get => _authUrl;
            set
            {
                _authUrl = value;
                RaisePropertyChanged(() => LoginUrl);
            }
        }
        public bool IsLogin
        {
            get => _isLogin;
            set
            {
                _isLogin = value;
                RaisePropertyChanged(() => IsLogin);
            }
        }
        public ICommand NavigateCommand => new Command<string>(async (url) =>
        {
            await NavigateAsync(url);
        });

        /// <summary>
        /// Logout
        /// </summary>
        private void Logout()
        {
            // The stored ID token is what gets passed to CreateLogoutRequest, whatever the local
            // is called.
            string accessToken = SettingsService.AuthIdToken;

            string logoutRequest = _identityService.CreateLogoutRequest(accessToken);
            // A null or empty request leaves LoginUrl at its previous value.
            if (!string.IsNullOrEmpty(logoutRequest))
            {
                LoginUrl = logoutRequest;
            }
        }

        /// <summary>
        /// NavigateAsync
        /// </summary>
        /// <param name="url"></param>
        private async Task NavigateAsync(string url)
        {
            IsBusy = true;
            string unescapedUrl = WebUtility.UrlDecode(url);
            // The match uses exact equality after decoding, so anything following the trailing
            // slash, such as a path or query, prevents a match.
            if (unescapedUrl.Equals(GlobalSetting.Instance.BaseIdentityEndpoint + "/"))
            {
                // The token times are not cleared here; only the access, ID and refresh tokens,
                // the tags and AuthData are.
                SettingsService.AuthAccessToken = string.Empty;
                SettingsService.AuthIdToken = string.Empty;
                SettingsService.AuthRefreshToken = string.Empty;
                // The tag list is replaced rather than emptied, so "default" stays as the only
                // tag.
                SettingsService.NotificationSubscriptionTags = new System.Collections.Generic.List<string>() { "default" };

                IsLogin = false;

                SettingsService.AuthData = null;
                LoginUrl = _identityService.CreateAuthorizationRequest();

                await NavigationService.NavigateAsync("/CustomNavigationView/AuthView");
            }
            // This check is a separate if, not an else-if, and performs the same reset for the
            // logout callback URL.
            if (unescapedUrl.Equals(GlobalSetting.Instance.LogoutCallback))
            {
                SettingsService.AuthAccessToken = string.Empty;
                SettingsService.AuthIdToken = string.Empty;
                SettingsService.AuthRefreshToken = string.Empty;
                SettingsService.NotificationSubscriptionTags = new System.Collections.Generic.List<string>() { "default" };

                IsLogin = false;

                SettingsService.AuthData = null;

                LoginUrl = _identityService.CreateAuthorizationRequest();

                await NavigationService.NavigateAsync("/CustomNavigationView/AuthView");
            }
            // There is no catch here, so this line is reached only if any navigation above
            // completes without throwing.
            IsBusy = false;

        }
    }
}
