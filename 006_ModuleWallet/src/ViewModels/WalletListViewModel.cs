/*
 * Runs the wallet list screen. Each time the screen is navigated to, it loads the signed-in user
 * from settings, reads the last GPS position and reverse-geocodes it. It then fetches the user's
 * wallets for that area and copies each known provider's balance and linked flag into bindable
 * properties. Refresh runs the same load while IsRefreshing is set. Finnet activation requests an
 * SMS code and passes a DeviceVerificationModel to the code screen, whose callbacks confirm or
 * resend through the wallet service; DorvenorPay activation only opens a terms page.
 * Authentication failures go to CheckAuthentication, and other errors are reported to App Center
 * Crashes.
 */
using Module.Core.Exceptions;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels
{
    public class WalletListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by DataInitializeAsync and read by GetWallets for its area argument, so the wallet
        /// fetch must come after geocoding in the same load.
        /// </summary>
        GoogleReverseGeocoding _geocoding;
        UserInfo _userInfo;
        List<WalletViewModel> _wallets;
        decimal _finnetBalance;
        bool _finnetActivated;
        /// <summary>
        /// Backing fields for the DorvenorPay properties, despite their names.
        /// </summary>
        decimal _jakonepayBalance;
        bool _jakonepayActivated;
        decimal _syririaBalance;
        bool _syririaActivated;

        readonly IWalletService _walletService;
        readonly IGoogleMapsApiService _googleMapsApiService;
        readonly ILocationService _locationService;

        /// <summary>
        /// Set only by Refresh and separate from IsBusy, so a pull-to-refresh indicator tracks just
        /// user-started reloads.
        /// </summary>
        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public List<WalletViewModel> Wallets
        {
            get => _wallets;
            set
            {
                _wallets = value;
                RaisePropertyChanged(() => Wallets);
            }
        }

        public decimal FinnetBalance
        {
            get => _finnetBalance;
            set
            {
                _finnetBalance = value;
                RaisePropertyChanged(() => FinnetBalance);
            }
        }

        public bool FinnetActivated
        {
            get => _finnetActivated;
            set
            {
                _finnetActivated = value;
                RaisePropertyChanged(() => FinnetActivated);
            }
        }

        public decimal SyririaBalance
        {
            get => _syririaBalance;
            set
            {
                _syririaBalance = value;
                RaisePropertyChanged(() => SyririaBalance);
            }
        }

        public bool SyririaActivated
        {
            get => _syririaActivated;
            set
            {
                _syririaActivated = value;
                RaisePropertyChanged(() => SyririaActivated);
            }
        }

        /// <summary>
        /// Constant, so a view bound to it always shows the DorvenorPay entry.
        /// </summary>
        public bool IsDorvenorEnabled => true;

        public decimal DorvenorPayBalance
        {
            get => _jakonepayBalance;
            set
            {
                _jakonepayBalance = value;
                RaisePropertyChanged(() => DorvenorPayBalance);
            }
        }

        public bool DorvenorPayActivated
        {
            get => _jakonepayActivated;
            set
            {
                _jakonepayActivated = value;
                RaisePropertyChanged(() => DorvenorPayActivated);
            }
        }

        public UserInfo UserInfos
        {
            get => _userInfo;
            set
            {
                _userInfo = value;
                RaisePropertyChanged(() => UserInfos);
            }
        }

        /// <summary>
        /// A new Command object is built on every read of the property, and each one runs the same
        /// Refresh.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await Refresh());

        public WalletListViewModel(IWalletService walletService,
                                   IGoogleMapsApiService googleMapsApiService,
                                   ILocationService locationService,
                                   INavigationService navigationService,
                                   ISettingsService settingsService,
                                   IDialogService dialogService,
                                   IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            _locationService = locationService;
            _googleMapsApiService = googleMapsApiService;
        }

        /// <summary>
        /// This also runs when the code screen goes back here after a Finnet confirmation.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Initialize();
        }

        public async Task Initialize()
        {
            await DataInitializeAsync();
        }

        public ICommand CloseCommand => new Command(
                async () => await CloseAsync());

        public ICommand ActivateFinnetCommand => new Command(async () => await ActivateFinnetWallet());

        public ICommand ActivateDorvenorPayCommand => new Command(async () => await ActivateDorvenorPayWallet());

        async Task CloseAsync()
        {
            await NavigationService.GoBackAsync();
        }

        async Task GetWallets()
        {
            try
            {
                // Tester accounts skip the service call and geocoding: Finnet shows as activated
                // with a zero balance, while Wallets and the other providers keep their previous
                // values.
                if (UserInfos.Roles == "tester")
                {
                    FinnetBalance = 0;
                    FinnetActivated = true;

                    return;
                }

                // The user id, the first-level administrative area from geocoding and the access
                // token select the wallets.
                var wallets = await _walletService.GetWalletsById(UserInfos.UserId, _geocoding.AreaLevel1, SettingsService.AuthAccessToken);

                Wallets = wallets.ToList();

                // SingleOrDefault throws if two wallets share a provider. The generic catch below
                // logs that, and the properties handled after the failing lookup keep their old
                // values.
                var syriria = wallets.SingleOrDefault(x => x.Provider == "syriria");

                // A provider missing from the reply is shown as not linked with a zero balance,
                // not left at a stale value.
                if (syriria == null)
                {
                    SyririaActivated = false;
                    SyririaBalance = 0;
                }
                else
                {
                    SyririaBalance = syriria.Balance;
                    SyririaActivated = syriria.IsLinked;
                }

                // The DorvenorPay properties are filled from the wallet whose provider is "bankdki".
                var jakcarta = wallets.SingleOrDefault(x => x.Provider == "bankdki");

                if (jakcarta == null)
                {
                    DorvenorPayActivated = false;
                    DorvenorPayBalance = 0;
                }
                else
                {
                    DorvenorPayBalance = jakcarta.Balance;
                    DorvenorPayActivated = jakcarta.IsLinked;
                }

                var finnet = wallets.SingleOrDefault(x => x.Provider == "finnet");

                if (finnet == null)
                {
                    FinnetActivated = false;
                    FinnetBalance = 0;
                }
                else
                {
                    FinnetBalance = finnet.Balance;
                    FinnetActivated = finnet.IsLinked;
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                // The base class handles expired or refused credentials here, so the wallet
                // properties stay unchanged.
                await CheckAuthentication();
            }
            catch (Exception exception)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
            }
        }

        public async Task Refresh()
        {
            // DataInitializeAsync catches errors inside its try and GetWallets catches its own, so
            // this flag is normally reset even when loading fails.
            IsRefreshing = true;

            await DataInitializeAsync();

            IsRefreshing = false;
        }

        async Task ActivateFinnetWallet()
        {
            try
            {
                // The same command object is sent again by the resend action below.
                var command = new FinnetActivationCommand(UserInfos.PhoneNumber);

                var result = await _walletService.FinnetActivation(command, SettingsService.AuthAccessToken);

                // A null reply means activation was not started: the user is alerted and taken
                // back to the root page instead of the code screen.
                if (result == null)
                {
                    await DialogService.ShowAlertAsync("Something was wrong, please contact your admin.", "Error", "OK");
                    await NavigationService.GoBackToRootAsync();
                    return;
                }

                // The code sent by SMS completes the linking, together with the reply's custStatusCode.
                var model = new DeviceVerificationModel
                {
                    Description = "Enter the code we sent via SMS to your registered phone number",
                    NextAction = async (string code) => await FinnetConfirmAction(code, result.custStatusCode),
                    ResendAction = async () => await _walletService.FinnetActivation(command, SettingsService.AuthAccessToken) != null,
                    MaxLength = 4
                };
                // The code screen reads the model under the key "data".
                var navigationParameter = new NavigationParameters();
                navigationParameter.Add("data", model);
                await NavigationService.NavigateAsync("DeviceVerificationView", navigationParameter);
            }
            catch (ServiceAuthenticationException ex)
            {
                await CheckAuthentication();
            }
            catch (Exception exception)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
            }
        }

        /// <summary>
        /// A refused code keeps the user on the code screen; on success the wallet list is shown
        /// again, which reloads it.
        /// </summary>
        async Task FinnetConfirmAction(string code, string custStatusCode)
        {
            try
            {
                // Confirmation sends the phone number, the typed code, the status code from the
                // activation reply and the user's full name.
                var command = new FinnetConfirmationCommand(UserInfos.PhoneNumber, code, custStatusCode, UserInfos.FullName);
                if (!await _walletService.FinnetConfirmation(command, SettingsService.AuthAccessToken))
                {
                    await DialogService.ShowAlertAsync("Aktivasi Finnet gagal, kode verifikasi tidak diterima.", "Error", "OK");
                    return;
                }
                await DialogService.ShowAlertAsync("Aktivasi Finnet Berhasil", "Info", "OK");
                await NavigationService.GoBackAsync();
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// DorvenorPay activation starts on a terms page instead of calling the wallet service
        /// directly.
        /// </summary>
        async Task ActivateDorvenorPayWallet()
        {
            await NavigationService.NavigateAsync("TNCBankDKIView");
        }

        async Task DataInitializeAsync()
        {
            // Cleared at the end of this method.
            IsBusy = true;
            // The user is reread from settings on every load, so a change to AuthData shows up
            // after a refresh.
            UserInfos = SettingsService.AuthData;

            // A failing location or geocoding call is logged, and the busy flag is still cleared.
            try
            {
                (double latitude, double longitude) = await _locationService.GetLastGpsLocation();

                // The location is read before this permission check. When GPS is not allowed, the
                // user is alerted and sent to the main view by an absolute URI, which in Prism
                // replaces the navigation stack.
                if (!SettingsService.AllowGpsLocation)
                {
                    await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");

                    await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
                    return;
                }

                // Coordinates are turned into text with the invariant culture, so the decimal
                // separator is a point whatever the device locale.
                _geocoding = await _googleMapsApiService.GetReverseGeocoding(latitude.ToString(CultureInfo.InvariantCulture),
                                                                             longitude.ToString(CultureInfo.InvariantCulture),
                                                                             SettingsService.GoogleMapsKey);

                // GetWallets catches its own errors, so the outer catch here only sees location
                // and geocoding failures.
                await GetWallets();
            }
            catch (Exception exception)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
            }

            IsBusy = false;
        }

    }
}
