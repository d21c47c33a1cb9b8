/*
 * Drives the home screen. On construction and on pull-to-refresh it loads the signed-in user,
 * their main wallet, the subscription setting id and the role menus, then starts fetching news.
 * Menus come from AppMenuData.Fetch, and the list for the user's role is sent as a ChangeMenuTab
 * message through MessagingCenter. A menu tap goes through NavigateCommand, which opens
 * MenuData.Location with MenuData.Data as the "data" parameter. Authentication errors from the
 * services go to CheckAuthentication, and other errors are reported to App Center Crashes. Every
 * step reads SettingsService.AuthData.
 */
using Microsoft.AppCenter.Analytics;
using Module.Core.Constants;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.Location;
using Module.Core.Models.Menu;
using Module.Core.Models.News;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.News;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Identity.Services;
using Module.Ordering.Services;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Syriria.Data;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.StateSquid;
using static Module.Core.Constants.ScanQrConstant;
using Menu = Module.Core.Models.Menu.Menu;

namespace Syriria.ViewModels
{
    public class HomeViewModel : ViewModelBase, Prism.IActiveAware
    {
        /// <summary>
        /// Filled only by ValidateWallet, either from reverse geocoding or from the cached city.
        /// Its AreaLevel1 is the region passed to GetMainWallet.
        /// </summary>
        private GoogleReverseGeocoding _geocoding;
        private Dictionary<string, IEnumerable<Menu>> _menus;
        private string _userName;
        private UserInfo _userInfo;
        private State _userState;
        private State _newsState;

        /// <summary>
        /// Stays zero until GetSubscriptionSettingId succeeds. AppMenuData.Fetch treats only
        /// positive values as a subscription.
        /// </summary>
        private int _subscriptionSettingId;
        private bool _isActive;

        private readonly IIdentityService _identityService;
        private readonly IWalletService _walletService;
        private readonly INewsService _newsService;
        private readonly IGoogleMapsApiService _googleMapsApiService;
        private readonly ILocationService _locationService;
        private readonly IOrderingService _orderingService;

        private WalletViewModel _wallet;
        private IEnumerable<NewsModel> _news;
        private bool _isRefreshing;

        public event EventHandler IsActiveChanged;

        public int SubscriptionSettingId 
        { 
            get => _subscriptionSettingId; 
            set
            {
                _subscriptionSettingId = value;
                RaisePropertyChanged(() => SubscriptionSettingId);
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        public State UserState
        {
            get => _userState;
            set
            {
                _userState = value;
                RaisePropertyChanged(() => UserState);
            }
        }

        public State NewsState
        {
            get => _newsState;
            set
            {
                _newsState = value;
                RaisePropertyChanged(() => NewsState);
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public Dictionary<string, IEnumerable<Menu>> Menus
        {
            get => _menus;
            set
            {
                _menus = value;
                RaisePropertyChanged(() => Menus);
            }
        }

        public WalletViewModel Wallet
        {
            get => _wallet;
            set
            {
                _wallet = value;
                RaisePropertyChanged(() => Wallet);
            }
        }

        public IEnumerable<NewsModel> News
        {
            get => _news;
            set
            {
                _news = value;
                RaisePropertyChanged(() => News);
            }
        }

        public HomeViewModel(
            IWalletService walletService,
            ISettingsService settingsService,
            IDialogService dialogService,
            ILocationService locationService,
            IUserService userService,
            INewsService newsService,
            IGoogleMapsApiService googleMapsApiService,
            INavigationService navigationService,
            IIdentityService identityService,
            IOrderingService orderingService) : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            _newsService = newsService;
            _googleMapsApiService = googleMapsApiService;
            _identityService = identityService;
            _locationService = locationService;
            _orderingService = orderingService;

            // Both sections start in Loading, and each is set to Success only when its own load
            // finishes.
            UserState = State.Loading;
            NewsState = State.Loading;

            // Refresh is not awaited, so the constructor returns while loading continues.
            Refresh();
        }

        /// <summary>
        /// Each of these expression-bodied properties builds a new Command on every read.
        /// </summary>
        public ICommand UnderConstructionCommand => new Command(async () => await NavigationService.NavigateAsync("UnderConstructionView"));
        public ICommand OpenWalletPageCommand => new Command(async () => await NavigationService.NavigateAsync("WalletListView"));
        public ICommand DepositCommand => new Command(async () => await NavigationService.NavigateAsync("SelectWalletView"));
        public ICommand CashOutCommand => new Command(async () => await NavigationService.NavigateAsync("SelectBankingView"));
        /// <summary>
        /// Sends the bound string to WebView as the Url of a new WebModel.
        /// </summary>
        public ICommand WebViewCommand => new Command<string>(async (string url) =>
        {
            var navigationParams = new NavigationParameters();
            navigationParams.Add("data", new Module.Core.Models.WebModel() { Url = url });
            await NavigationService.NavigateAsync("WebView", navigationParams);
        });
        /// <summary>
        /// Passes the bound string on unchanged, in the same form as the price-type Data of the
        /// Katalog menu entries.
        /// </summary>
        public ICommand NavigateMaterialCommand => new Command<string>(async (string type) =>
        {
            var navigationParams = new NavigationParameters();
            navigationParams.Add("data", type);

            await NavigationService.NavigateAsync("MaterialItemListView", navigationParams);
        });

        /// <summary>
        /// Each branch adds exactly one "data" parameter. Values such as the Jual/Beli booleans and
        /// WebModel objects fall through to the last branch unchanged.
        /// </summary>
        public ICommand NavigateCommand => new Command<Menu>(async (Menu menu) =>
        {
            var navigationParams = new NavigationParameters();

            if (menu.MenuData.Data is string)
            {
                var data = (string)menu.MenuData.Data;
                // The literal "SubscriptionPickup" is replaced by the id as a string only when a
                // token exists and the id is positive; otherwise the literal itself is sent.
                if (data == "SubscriptionPickup" && !string.IsNullOrEmpty(SettingsService.AuthAccessToken))
                {
                    if (SubscriptionSettingId > 0)
                        data = SubscriptionSettingId.ToString();
                }

                navigationParams.Add("data", data);
            }
            else if (menu.MenuData.Data is QRData qrData)
            {
                // Sends a new QRData with the same Name and Data, not the instance the menu holds.
                navigationParams.Add("data", new QRData() { Name = qrData.Name, Data = qrData.Data });
            }
            else
            {
                navigationParams.Add("data", menu.MenuData.Data);
            }

            // Must match the MounTPS label in AppMenuData exactly.
            if(menu.Name == "MounTPS")
            {
                Analytics.TrackEvent("Click MounTPS menu");
            }

            await NavigationService.NavigateAsync(menu.MenuData.Location, navigationParams);
        });

        public ICommand RefreshCommand => new Command(async () => await Refresh());

        public ICommand OpenWaitingPaymentOrdersCommand => new Command(async () => await NavigationService.NavigateAsync("OrderView"));

        private string _authUrl;
        public string LoginUrl
        {
            get => _authUrl;
            set
            {
                _authUrl = value;
                RaisePropertyChanged(() => LoginUrl);
            }
        }
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;

                RaisePropertyChanged(() => IsActive);

                // The event fires only when the value is set to true, and fires again each time
                // true is set. Setting false only raises the property change.
                if (IsActiveChanged != null && IsActive == true)
                {
                    IsActiveChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Leaves Wallet unchanged when the region comes back empty, so an earlier wallet stays
        /// shown. The tester role gets an empty WalletViewModel without a service call. An unlinked
        /// bankdki wallet opens the TNC page unless IsDorvenorTNCDisagree is set, and Wallet is
        /// still assigned afterwards. Errors are handled here, so InitializeUserAsync goes on even
        /// when the wallet fails.
        /// </summary>
        private async Task ValidateWallet()
        {
            try
            {
                // A cached city skips the GPS read and the reverse-geocoding request and uses the
                // stored name as the region.
                if (string.IsNullOrEmpty(SettingsService.LastKnownCity))
                {
                    // The coordinates are formatted with the invariant culture, so the decimal
                    // separator is a dot whatever the device locale.
                    var locationGps = await _locationService.GetGpsLocation();
                    _geocoding = await _googleMapsApiService.GetReverseGeocoding(locationGps.latitude.ToString(CultureInfo.InvariantCulture), locationGps.longitude.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);
                }
                else
                {
                    _geocoding = new GoogleReverseGeocoding() { AreaLevel1 = SettingsService.LastKnownCity };
                }

                if (!string.IsNullOrEmpty(_geocoding.AreaLevel1))
                {
                    if (SettingsService.AuthData.Roles == "tester")
                    {
                        Wallet = new WalletViewModel();
                        return;
                    }

                    var wallet = await _walletService.GetMainWallet(SettingsService.AuthData.UserId, _geocoding.AreaLevel1,
                    SettingsService.AuthAccessToken);

                    if (wallet.Provider == "bankdki" && !wallet.IsLinked)
                    {
                        // Check Dorvenor TNC page at here
                        if (!SettingsService.IsDorvenorTNCDisagree)
                        {
                            await NavigationService.NavigateAsync("TNCBankDKIView");
                        }
                    }

                    Wallet = wallet;
                }
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Skips the call when _userInfo is null. On a skip or a failure SubscriptionSettingId
        /// keeps its previous value.
        /// </summary>
        private async Task GetSubscriptionSettingId()
        {
            try
            {
                if(_userInfo != null)
                {
                    SubscriptionSettingId = await _orderingService.GetSubscriptionSettingId(_userInfo.UserId, SettingsService.AuthAccessToken);
                }
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// IsRefreshing is reset after a failure too, so the user can pull to refresh again.
        /// </summary>
        public async Task Refresh()
        {
            try
            {
                IsRefreshing = true;

                await DataInitializeAsync();
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The order matters: the subscription id must be loaded before InitializeMenu, because
        /// AppMenuData.Fetch reads it to decide on the QR account entry. If a step throws,
        /// UserState stays Loading and the exception reaches Refresh.
        /// </summary>
        private async Task InitializeUserAsync()
        {
            UserState = State.Loading;
            UserName = SettingsService.AuthData.FullName;
            _userInfo = SettingsService.AuthData;

            await CheckAuthentication();

            await ValidateWallet();

            await GetSubscriptionSettingId();

            InitializeMenu();

            UserState = State.Success;
        }

        /// <summary>
        /// Stores the menus in SettingsService.Menu and binds Menus to what that setting holds. The
        /// tab is chosen by exact role match, so any other Roles value, tester included, gets "tp".
        /// For example, "mcpverified" sends its six-entry list, copied with ToList.
        /// </summary>
        public void InitializeMenu()
        {
            var menu = AppMenuData.Fetch(SettingsService.AuthData, SubscriptionSettingId);
            SettingsService.Menu = menu;
            Menus = SettingsService.Menu;

            var tab = "";
            if (SettingsService.AuthData.Roles == "mpverified")
                tab = "mpverified";
            else if (SettingsService.AuthData.Roles == "mcpverified")
                tab = "mcpverified";
            else if (SettingsService.AuthData.Roles == "mcverified")
                tab = "mcverified";
            else tab = "tp";

            // Only a null Menus stops here; a non-null dictionary is expected to hold the chosen
            // key.
            if (Menus == null) return;
            var menus = Menus[tab].ToList();
            MessagingCenter.Send(this, "ChangeMenuTab", menus);
        }

        /// <summary>
        /// If GetNews throws, NewsState stays Loading.
        /// </summary>
        private async Task InitializeNewsAsync()
        {
            NewsState = State.Loading;
            News = await _newsService.GetNews();
            NewsState = State.Success;
        }

        /// <summary>
        /// News starts after the user part and is not awaited, so Refresh clears IsRefreshing
        /// without waiting for news.
        /// </summary>
        private async Task DataInitializeAsync()
        {
            await InitializeUserAsync();
            InitializeNewsAsync();
        }
    }
}
