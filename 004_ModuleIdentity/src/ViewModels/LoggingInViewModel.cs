/*
 * Drives the sign-in step that follows PIN entry. When the page is reached with a
 * LoginDeviceViewModel under "data", it builds an authorization request URL into LoginUrl.
 * NavigateCommand receives each visited URL. A URL containing the callback has its code exchanged
 * for tokens; the access token is checked through the infrastructure service, and tokens and user
 * info are saved to settings. Notification tags are then registered, SignalR is connected and
 * navigation resets to MainView. A URL containing the login return URL instead gets its remainder
 * stored as ReturnUrl on the held view model, which is then sent over MessagingCenter.
 */
using IdentityModel.Client;
using Module.Core;
using Module.Core.Models;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Infrastructure;
using Module.Core.Services.Notification;
using Module.Core.Services.Settings;
using Module.Core.Services.SignalRHub;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Identity.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Identity.ViewModels
{
    public class LoggingInViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the URL built by Login and is exposed as LoginUrl.
        /// </summary>
        private string _authUrl;
        private bool _isLogin;
        /// <summary>
        /// Set from the "data" navigation parameter; the return-URL branch of NavigateAsync
        /// dereferences it, so it must be set before such a URL arrives.
        /// </summary>
        private LoginDeviceViewModel _viewmodel;
        private readonly IIdentityService _identityService;
        private readonly IInfrastructureService _infrastructureService;
        private readonly ISignalRService _signalRService;
        private readonly INotificationService _notificationService;

        public LoggingInViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            IIdentityService identityService,
            ISettingsService settingsService,
            IUserService userService,
            IDependencyService dependencyService,
            IInfrastructureService infrastructureService,
            ISignalRService signalRService) : base(navigationService: navigationService, dialogService, userService, settingsService)
        {
            _identityService = identityService;
            _infrastructureService = infrastructureService;
            _signalRService = signalRService;
            // Resolved from the dependency service rather than injected like the other services.
            _notificationService = dependencyService.Get<INotificationService>();
        }
        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // If "data" is absent or null, the held view model and LoginUrl stay unchanged and no
            // authorization request is built.
            LoginDeviceViewModel viewModel = parameters.GetValue<LoginDeviceViewModel>("data");
            if (viewModel != null)
            {
                _viewmodel = viewModel;
                Login();
            }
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

        /// <summary>
        /// Each read of this property creates a new Command instance.
        /// </summary>
        public ICommand NavigateCommand => new Command<string>(async (url) =>
        {
            await NavigateAsync(url);
        });

        /// <summary>
        /// A null validation means there is nothing to report; a non-null one is shown, and then
        /// the page is left.
        /// </summary>
        public ICommand ValidateLoginCommand => new Command<ValidationViewModel>(async (validation) =>
        {
            await ValidateLoginAsync(validation);
        });

        public ICommand LoggingOutCommand => new Command(async () =>
        {
            await NavigationService.NavigateAsync("LoggingOutView");
        });

        /// <summary>
        /// Login
        /// </summary>
        private void Login()
        {
            // CreateAuthorizationRequest is synchronous, so IsBusy is raised and cleared within
            // this one call.
            IsBusy = true;
            LoginUrl = _identityService.CreateAuthorizationRequest();
            IsBusy = false;
        }

        /// <summary>
        /// ValidateLoginAsync
        /// </summary>
        /// <param name="validation"></param>
        private async Task ValidateLoginAsync(ValidationViewModel validation)
        {
            if (validation != null)
            {
                await DialogService.ShowAlertAsync(message: validation.Message, title: "Error", buttonLabel: "OK");

                // When LoggingInView sits directly under the root navigation page, the error leads
                // to LoggingOutView; from any other path it goes back one page.
                if (NavigationService.GetNavigationUriPath() == "/CustomNavigationView/LoggingInView")
                {
                    await NavigationService.NavigateAsync("LoggingOutView");
                }
                else
                {
                    await NavigationService.GoBackAsync();
                }
            }
        }

        /// <summary>
        /// NavigateAsync
        /// </summary>
        /// <param name="url"></param>
        private async Task NavigateAsync(string url)
        {
            try
            {
                IsBusy = true;

                // The decoded form is used only for the Contains checks; AuthorizeResponse below
                // parses the original, still-encoded url.
                string resultLogin = WebUtility.UrlDecode(url);

                // The callback is tested first, so a URL containing both the callback and the
                // login return URL only takes this branch.
                if (resultLogin.Contains(GlobalSetting.Instance.Callback))
                {
                    AuthorizeResponse authResponse = new AuthorizeResponse(url);

                    // An empty code skips the whole token exchange, and the method just clears
                    // IsBusy.
                    if (!string.IsNullOrWhiteSpace(authResponse.Code))
                    {
                        Core.Models.Token.UserToken userToken = await _identityService.GetTokenAsync(authResponse.Code);
                        string accessToken = userToken.AccessToken;
                        if (!string.IsNullOrWhiteSpace(accessToken))
                        {
                            var validateToken = await _infrastructureService.GetIdentity(accessToken);

                            // A non-null first item of the returned pair is treated as failure;
                            // its content is not shown. The second item supplies the Nbf and Exp
                            // values stored below.
                            if (validateToken.Item1 != null)
                            {
                                await DialogService.ShowAlertAsync(message: "Something wrong, your access token invalid, Please restart your app.",
                                                                   title: "Error",
                                                                   buttonLabel: "OK");
                                return;
                            }

                            // Tokens are saved before GetUserInfoAsync because that call reads
                            // AuthAccessToken back from settings.
                            SettingsService.AuthRefreshToken = userToken.RefreshToken;
                            SettingsService.AuthAccessTokenNbf = validateToken.Item2.Nbf.ToString();
                            SettingsService.AuthAccessTokenExp = validateToken.Item2.Exp.ToString();
                            SettingsService.AuthAccessToken = accessToken;
                            SettingsService.AuthIdToken = authResponse.IdentityToken;
                            SettingsService.IsDorvenorTNCDisagree = false;


                            var userInfo = await UserService.GetUserInfoAsync(SettingsService.AuthAccessToken);

                            SettingsService.AuthData = userInfo;

                            await Task.Run(() =>
                            {
                                // The plus sign is stripped from the phone number, so "+441234"
                                // becomes the tag "userphone:441234". Any exception in this task
                                // surfaces through the await into the catch below.
                                SettingsService.NotificationSubscriptionTags = new System.Collections.Generic.List<string>() { "default", $"userphone:{userInfo.PhoneNumber.Replace("+", "")}" };
                                _notificationService.RegisterForServerNotifications(SettingsService);
                            });

                            await _signalRService.ConnectAsync();

                            // The absolute URI replaces the navigation stack, so the login pages
                            // are not left behind it.
                            await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
                        }
                    }
                }
                else if (resultLogin.Contains(GlobalSetting.Instance.LoginReturnUrl))
                {
                    // Replace removes every occurrence of LoginReturnUrl, not just a prefix; for
                    // example, if it were "R/", then "R/abc" gives "abc".
                    string query = resultLogin.Replace(GlobalSetting.Instance.LoginReturnUrl, string.Empty);

                    ViewModel.ReturnUrl = query;

                    // Subscribers to "Login" receive the held view model with ReturnUrl set.
                    MessagingCenter.Send(sender: this, message: "Login", ViewModel);
                }
                // Not reached on the early return or after an exception; the catch below resets
                // IsBusy after an exception.
                IsBusy = false;
            }
            catch (System.Exception ex)
            {
                // Any failure in the token exchange, identity check, user info, notification or
                // SignalR steps ends here with the same connectivity message.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync(message: "Please check your internet connection.", title: "Error", buttonLabel: "OK");
            }
        }
    }
}
