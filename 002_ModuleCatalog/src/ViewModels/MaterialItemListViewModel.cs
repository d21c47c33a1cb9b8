/*
 * Loads the material catalog for a price type and shows it grouped, with item prices looked up for
 * the region found by reverse-geocoding the device's last GPS location. On navigation, Initialize
 * checks the GPS setting, reads the "data" parameter and the stored user, geocodes the location
 * and then calls DataInitializeAsync. Refresh runs the same load again, so it depends on _typeName
 * and _geocoding that Initialize set. The item commands only set CatalogItem and toggle
 * IsCatalogDialogOpen for the dialog that the view binds to. An authentication failure during
 * loading leads to CheckAuthentication, and other errors are sent to App Center crash tracking.
 */
using Module.Catalog.Models;
using Module.Catalog.Services;
using Module.Core.Exceptions;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Catalog.ViewModels
{
    public class MaterialItemListViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Stays null until Initialize geocodes the location; its AreaLevel1 is the region passed
        /// to every item request.
        /// </summary>
        private GoogleReverseGeocoding _geocoding = null;
        private IEnumerable<CatalogTypeGroupViewModel> _catalogTypeGroups;
        private readonly ILocationService _locationService;
        private readonly ICatalogService _catalogService;
        private readonly IGoogleMapsApiService _googleMapsApiService;
        private bool _isCatalogDialogOpen = false;
        string _typeName;
        private CatalogItemGroupViewModel _catalogItem;
        private UserInfo _userInfo;

        #endregion
        #region Public Properties

        public bool IsCatalogDialogOpen
        {
            get => _isCatalogDialogOpen;
            set
            {
                _isCatalogDialogOpen = value;
                RaisePropertyChanged(() => IsCatalogDialogOpen);
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        #endregion
        public MaterialItemListViewModel(ICatalogService catalogService, 
            IGoogleMapsApiService googleMapsApiService,
            ILocationService locationService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _catalogService = catalogService;
            _googleMapsApiService = googleMapsApiService;
            _locationService = locationService;
            // Starts as an empty collection so the view binds to a non-null list before loading; a
            // successful load replaces it with the fetched groups.
            _catalogTypeGroups = new System.Collections.ObjectModel.ObservableCollection<CatalogTypeGroupViewModel>();
        }

        public IEnumerable<CatalogTypeGroupViewModel> CatalogTypeGroups
        {
            get => _catalogTypeGroups;
            set
            {
                _catalogTypeGroups = value;
                RaisePropertyChanged(() => CatalogTypeGroups);
            }
        }
        public CatalogItemGroupViewModel CatalogItem
        {
            get => _catalogItem;
            set
            {
                _catalogItem = value;
                RaisePropertyChanged(() => CatalogItem);
            }
        }

        public ICommand RefreshCommand => new Command(async () => await Refresh());
        public ICommand ViewMaterialItemCommand => new Command<CatalogItemGroupViewModel>((menu) => OpenMaterialDialog(menu));

        public ICommand CloseMaterialItemCommand => new Command(() => CloseMaterialDialog());

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The returned task is not awaited, so navigation completes while the location lookup
            // and loading continue in the background.
            Initialize(parameters);
        }

        async Task Initialize(INavigationParameters parameters)
        {
            var location = await _locationService.GetLastGpsLocation();


            // With GPS disallowed, the user is alerted and sent to MainView by an absolute path,
            // which in Prism replaces the navigation stack rather than pushing onto it.
            if (!SettingsService.AllowGpsLocation)
            {
                await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
            }
            else
            {
                var data = parameters.GetValue<string>("data");

                // Loading happens only when a non-empty "data" value arrives and the user is
                // signed in; otherwise the page keeps its empty collection.
                if (!string.IsNullOrEmpty(data) && SettingsService.AuthData != null)
                {
                    _typeName = data;
                    _userInfo = SettingsService.AuthData;

                    // Item1 and Item2 are passed as the first and second coordinate strings in
                    // that order, written with a decimal point whatever the device's culture.
                    _geocoding = await _googleMapsApiService.GetReverseGeocoding(location.Item1.ToString(CultureInfo.InvariantCulture), location.Item2.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);

                    await DataInitializeAsync();
                }
            }
        }
        public async Task Refresh()
        {
            // DataInitializeAsync catches its own exceptions, so IsRefreshing returns to false
            // after a failed load as well as after a successful one.
            IsRefreshing = true;
            await DataInitializeAsync();
            IsRefreshing = false;
        }
        #endregion

        #region Methods

        void CloseMaterialDialog()
        {
            IsCatalogDialogOpen = false;
        }
        /// <summary>
        /// CatalogItem is set before the dialog opens, so the dialog shows the chosen item. Closing
        /// leaves CatalogItem unchanged.
        /// </summary>
        void OpenMaterialDialog(CatalogItemGroupViewModel menu)
        {
            CatalogItem = menu;
            IsCatalogDialogOpen = true;
        }

        private async Task DataInitializeAsync()
        {
            try
            {
                IsBusy = true;
                // The groups come without their items, so each subtype's items are fetched at the
                // price type given as "data", for the region found from GPS.
                var groups = await _catalogService.GetMaterialGroup(SettingsService.AuthAccessToken);
                // The requests run one after another, one per subtype across all groups; for
                // example, 3 groups with 2 subtypes each make 6 item requests before anything is
                // shown.
                foreach (var subType in groups.SelectMany(x => x.CatalogSubTypes))
                {
                    subType.CatalogItems = (await _catalogService.GetMaterialItems(subType.SubTypeGroup, _geocoding.AreaLevel1, _typeName, SettingsService.AuthAccessToken)).ToList();
                }
                // Assigning the groups only after every subtype is filled means the view gets the
                // complete catalog in one change notification.
                CatalogTypeGroups = groups;
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                // Each exit path clears IsBusy itself, because a failure skips the reset at the
                // end of the try block.
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
