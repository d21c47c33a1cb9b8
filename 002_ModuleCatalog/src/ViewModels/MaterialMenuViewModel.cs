using Module.Catalog.Models;
using Module.Catalog.Services;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace Module.Catalog.ViewModels {
    /// <summary>
    /// Drives the material picker page. On navigation it reads a buy/sell flag, requires GPS to be
    /// allowed, reverse-geocodes the last position and loads the catalog groups. Tapping a sub-type
    /// picks a price type from the user's roles and opens either a label dialog or an item dialog.
    /// Choosing a label, or an item option from an action sheet, builds an OrderItemDTO and
    /// navigates back with it under the "data" key. Initialize sets _isBuy, _geocoding and
    /// _userInfo, and the dialog handlers read them later.
    /// </summary>
    public class MaterialMenuViewModel : ViewModelBase {
        #region Private Variable

        /// <summary>
        /// Its AreaLevel1 is used as the area name in every catalog query.
        /// </summary>
        private Core.Models.GoogleMaps.GoogleReverseGeocoding _geocoding;

        /// <summary>
        /// Read from the "data" navigation parameter. It picks the price type for "mpverified"
        /// users and decides whether they get labels or items.
        /// </summary>
        private bool _isBuy;
        private readonly IGoogleMapsApiService _googleMapsApiService;

        /// <summary>
        /// Starts as an empty collection so bindings see a non-null value before the first load.
        /// </summary>
        private IEnumerable<CatalogTypeGroupViewModel> _catalogTypeGroups = new ObservableCollection<CatalogTypeGroupViewModel>();
        private readonly ICatalogService _catalogService;
        private readonly ILocationService _locationService;
        private CatalogOptionViewModel _catalogType;
        private Models.CatalogItemGroupViewModel _catalogItem;
        private CatalogSubTypeGroupViewModel _catalogSubType;
        private Models.CatalogLabelGroupViewModel _catalogLabels;
        /// <summary>
        /// Set only when SettingsService.AuthData is present. Its roles drive the price-type
        /// choice.
        /// </summary>
        private Core.Models.User.UserInfo _userInfo;
        private bool _isCatalogDialogOpen;
        private bool _isLabelDialogOpen;
        private bool _isRefreshing;


        #endregion

        public MaterialMenuViewModel(
            ICatalogService catalogService,
            ILocationService locationService,
            IGoogleMapsApiService googleMapsApiService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService) {
            _catalogService = catalogService;
            _googleMapsApiService = googleMapsApiService;
            _locationService = locationService;
        }

        #region -- Public properties --

        public bool IsLabelDialogOpen {
            get => _isLabelDialogOpen;
            set {
                _isLabelDialogOpen = value;
                RaisePropertyChanged(() => IsLabelDialogOpen);
            }
        }

        public bool IsCatalogDialogOpen {
            get => _isCatalogDialogOpen;
            set {
                _isCatalogDialogOpen = value;
                RaisePropertyChanged(() => IsCatalogDialogOpen);
            }
        }

        public bool IsRefreshing {
            get => _isRefreshing;
            set {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public IEnumerable<CatalogTypeGroupViewModel> CatalogTypeGroups {
            get => _catalogTypeGroups;
            set {
                _catalogTypeGroups = value;
                RaisePropertyChanged(() => CatalogTypeGroups);
            }
        }

        public CatalogOptionViewModel CatalogType {
            get => _catalogType;
            set {
                _catalogType = value;
                RaisePropertyChanged(() => CatalogType);
            }
        }

        public CatalogLabelGroupViewModel CatalogLabels {
            get => _catalogLabels;
            set {
                _catalogLabels = value;
                RaisePropertyChanged(() => CatalogLabels);
            }
        }

        public CatalogSubTypeGroupViewModel CatalogSubType {
            get => _catalogSubType;
            set {
                _catalogSubType = value;
                RaisePropertyChanged(() => CatalogSubType);
            }
        }
        public CatalogItemGroupViewModel CatalogItem {
            get => _catalogItem;
            set {
                _catalogItem = value;
                RaisePropertyChanged(() => CatalogItem);
            }
        }

        /// <summary>
        /// Each command property builds a new Command on every read.
        /// </summary>
        public ICommand ViewMaterialItemCommand => new Command<CatalogSubTypeGroupViewModel>(async (Menu) => await OpenMaterialSubTypeDialog(Menu));
        public ICommand SelectMaterialItemCommand => new Command<CatalogItemGroupViewModel>(async (Menu) => await SelectMaterialItem(Menu));
        public ICommand SelectMaterialLabelCommand => new Command<CatalogLabelViewModel>(async (label) => await SelectMaterialLabel(label));

        public ICommand RefreshCommand => new Command(async () => await Refresh());
        public ICommand CloseMaterialItemCommand => new Command(() => CloseMaterialDialog());
       
        #endregion

        #region -- Overrides --

        /// <summary>
        /// Initialize is started without being awaited, so this returns before the GPS lookup and
        /// catalog load finish.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters) {
            base.OnNavigatedTo(parameters);
            Initialize(parameters);
        }

        #endregion

        public async Task Initialize(INavigationParameters parameters) {
            // Without a "data" parameter nothing is loaded.
            if (parameters["data"] != null) {
                _isBuy = parameters.GetValue<bool>("data");
                // The last GPS position is fetched before the permission setting is checked.
                var gpsLoc = await _locationService.GetLastGpsLocation();

                // When GPS is disallowed the user is alerted and sent to the main view with an
                // absolute path, and neither geocoding nor the catalog load happen.
                if (SettingsService.AllowGpsLocation == false) {
                    await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                    await NavigationService.NavigateAsync($"/CustomNavigationView/MainView");
                    return;
                }

                double lat = gpsLoc.Item1;
                double lng = gpsLoc.Item2;

                // Coordinates are turned into text with the invariant culture, so the request
                // carries a decimal point whatever the device's culture.
                _geocoding = await _googleMapsApiService.GetReverseGeocoding(lat.ToString(CultureInfo.InvariantCulture), lng.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);

                // Without AuthData neither _userInfo nor the catalog groups are set.
                if (SettingsService.AuthData != null) {
                    _userInfo = SettingsService.AuthData;
                    await DataInitializeAsync();
                }
            }
        }

        #region -- Private Helpers --

        /// <summary>
        /// The first matching role wins. "mpverified" gives "mpprice" when buying and "mcpprice"
        /// when selling, "mcpverified" gives "mcpprice", "tp" gives "mpprice", and anything else
        /// gives "tpprice". For example, a user holding both "mcpverified" and "tp" gets
        /// "mcpprice".
        /// </summary>
        private async Task OpenMaterialSubTypeDialog(CatalogSubTypeGroupViewModel Menu) {
            try {
                IsBusy = true;
                string top = "";
                if (_userInfo.Roles.Contains("mpverified")) {
                    top = _isBuy ? "mpprice" : "mcpprice";
                } else if (_userInfo.Roles.Contains("mcpverified")) {
                    top = "mcpprice";
                } else if (_userInfo.Roles.Contains("tp")) {
                    top = "mpprice";
                } else {
                    top = "tpprice";
                }
                // Labels are shown for "mpverified" users who are selling and for any
                // "mcpverified" user. For example, a user with both "mpverified" and "mcpverified"
                // who is buying gets "mpprice" but still takes the label path.
                if ((_userInfo.Roles.Contains("mpverified") && _isBuy == false) || _userInfo.Roles.Contains("mcpverified")) {
                    CatalogLabels = await _catalogService.GetMaterialLabels(Menu.SubTypeGroup, _geocoding.AreaLevel1, top, SettingsService.AuthAccessToken);
                    IsLabelDialogOpen = true;
                } else {
                    var menus = await _catalogService.GetMaterialItems(Menu.SubTypeGroup, _geocoding.AreaLevel1, top, SettingsService.AuthAccessToken);
                    // The fetched items are stored on the tapped sub-type object itself, which
                    // then becomes CatalogSubType for the item dialog to bind to.
                    Menu.CatalogItems = menus.ToList();
                    CatalogSubType = Menu;
                    IsCatalogDialogOpen = true;
                }

                // Only reached on success; after an exception the catch resets IsBusy.
                IsBusy = false;
            } catch (Core.Exceptions.ServiceAuthenticationException) {
                // Authentication failures go to the base class check. Any other exception is
                // reported to App Center and swallowed, and no dialog opens.
                IsBusy = false;
                await CheckAuthentication();
            } catch (Exception ex) {
                IsBusy = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// A label has no option name, so OptionName stays null. The quantity starts at 1, and buy
        /// mode is the OrderItemDTO default.
        /// </summary>
        private async Task SelectMaterialLabel(CatalogLabelViewModel label) {
            var orderItem = new OrderItemDTO {
                Type = label.Type,
                SubType = label.SubType,
                Description = label.Description,
                Identifier = label.Quantifier,
                Name = label.Name,
                PricePerQuantity = label.PricePerUnit,
                Quantity = 1,
                WeightInGram = label.WeightInGram,
                AmountFee = label.AmountTippingFee,
                PercentageFee = label.PercentTippingFee,
                Csr = label.Csr,
                LabelName = label.Name,
                PriceType = label.PriceType,
                ImageUri = label.ImageUri
            };

            NavigationParameters param = new NavigationParameters();
            param.Add("data", orderItem);
            // The previous page receives the order item under "data", the same key this page read
            // its flag from.
            await NavigationService.GoBackAsync(param);
        }

        private async Task SelectMaterialItem(CatalogItemGroupViewModel menu) {
            // The labels are built in the same order as CatalogOptions, so a label's index is also
            // its option's index. An option "Small" priced 500 per "kg" reads "Small - Rp500/kg",
            // with the number formatted in the current culture.
            string[] optsName = menu.CatalogOptions.Select(x => $"{x.CatalogOptionName} - Rp{x.PricePerUnit.ToString()}/{x.Quantifier}").ToArray();
            // Returns the text of the pressed button, and the cancel button text matches the
            // Cancel constant below.
            string action = await DialogService.DisplayActionSheetAsync("Pilih Ukuran Material", "Cancel", null, optsName);
            const string Cancel = "Cancel";

            switch (action) {
                case Cancel:
                    break;
                default:
                    var optIdx = optsName
                        .ToList()
                        .FindIndex(x => x == action);
                    // An action that matches no label, such as null, gives -1 and nothing happens.
                    // If two options produce the same text, the first one is used.
                    if (optIdx < 0)
                        break;
                    var actionResult = menu.CatalogOptions[optIdx];

                    // Name comes from the catalog item and OptionName from the option, so FullName
                    // reads like "Cement 50kg" for catalog "Cement" and option "50kg".
                    var orderItem = new OrderItemDTO {
                        Type = actionResult.Type,
                        SubType = actionResult.SubType,
                        Description = actionResult.Description,
                        Identifier = actionResult.Quantifier,
                        Name = menu.CatalogName,
                        OptionName = actionResult.CatalogOptionName,
                        PricePerQuantity = actionResult.PricePerUnit,
                        ImageUri = actionResult.ImageUri,
                        Quantity = 1,
                        WeightInGram = actionResult.WeightInGram,
                        AmountFee = actionResult.AmountTippingFee,
                        PercentageFee = actionResult.PercentTippingFee,
                        Csr = actionResult.Csr,
                        LabelName = actionResult.LabelName,
                        PriceType = actionResult.PriceType
                    };

                    NavigationParameters param = new NavigationParameters();
                    param.Add("data", orderItem);
                    await NavigationService.GoBackAsync(param);
                    break;
            }
        }

        /// <summary>
        /// Closes whichever dialog is open, since only one flag is normally true.
        /// </summary>
        private void CloseMaterialDialog() {
            IsCatalogDialogOpen = false;
            IsLabelDialogOpen = false;
        }

        /// <summary>
        /// DataInitializeAsync catches its own exceptions, so IsRefreshing returns to false after a
        /// failed load too.
        /// </summary>
        public async Task Refresh() {
            IsRefreshing = true;
           
            await DataInitializeAsync();
            
            IsRefreshing = false;
        }

        /// <summary>
        /// On failure CatalogTypeGroups keeps its previous value. Authentication errors go to
        /// CheckAuthentication and other errors are reported to App Center.
        /// </summary>
        private async Task DataInitializeAsync() {
            try {
                IsBusy = true;
                CatalogTypeGroups = await _catalogService.GetMaterialGroup(SettingsService.AuthAccessToken);
                IsBusy = false;
            } catch (Core.Exceptions.ServiceAuthenticationException) {
                IsBusy = false;
                await CheckAuthentication();
            } catch (Exception ex) {
                IsBusy = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
