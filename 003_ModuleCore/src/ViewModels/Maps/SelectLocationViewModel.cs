/*
 * Drives a map screen where the user pans to pick a location. Initialize reacts to the "data"
 * navigation parameter. A GooglePlace only recenters the map, while a SelectLocationModel sets up
 * the screen, centers on the GPS position and subscribes to camera-idle events. Each time the
 * camera stops, GetLocationNameAsync reverse-geocodes its target into _placemark, Address and
 * Area. AddLocationAsync then passes that placemark to the callback supplied by the
 * SelectLocationModel.
 */
using Module.Core.Controls;
using Module.Core.Events;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.Maps;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Module.Core.ViewModels.Maps
{
    public class SelectLocationViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback taken from SelectLocationModel.NextCommand. AddLocationAsync invokes it with
        /// the resolved placemark, and it is assigned only on the SelectLocationModel path.
        /// </summary>
        private Func<GoogleReverseGeocoding, Task> _nextCommand;

        private CustomMap _maps;
        private string _address;
        private string _area;
        private string _titleLabel;
        private bool _isArea;
        /// <summary>
        /// Latest reverse-geocoding result. Null means no address is resolved for the current
        /// camera position, which makes AddLocationAsync show an alert instead.
        /// </summary>
        private GoogleReverseGeocoding _placemark;
        private Position _pickupPosition;

        private readonly IGoogleMapsApiService _googleMapsApiService;
        private readonly ILocationService _locationService;

        public SelectLocationViewModel(ILocationService locationService, 
                                       IGoogleMapsApiService googleMapsApiService,
                                       INavigationService navigationService, 
                                       ISettingsService settingsService, 
                                       IDialogService dialogService, 
                                       IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _locationService = locationService;
            _googleMapsApiService = googleMapsApiService;
            Maps = new CustomMap();
        }

        #region Vue
        public CustomMap Maps
        {
            get => _maps;
            set
            {
                _maps = value;
                RaisePropertyChanged(() => Maps);
            }
        }
        #endregion

        #region ViewModel
        public string TitleLabel
        {
            get => _titleLabel;
            set
            {
                _titleLabel = value;
                RaisePropertyChanged(() => TitleLabel);
            }
        }

        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        public string Area
        {
            get => _area;
            set
            {
                _area = value;
                RaisePropertyChanged(() => Area);
            }
        }

        public bool IsArea
        {
            get => _isArea;
            set
            {
                _isArea = value;
                RaisePropertyChanged(() => IsArea);
            }
        }

        #endregion

        #region Command
        public ICommand AddLocationCommand
        {
            get => new Command(async () => await AddLocationAsync());
        }

        public ICommand ChangeMapPositionCommand
        {
            get => new Command<GooglePlace>((GooglePlace place) => ChangeMapPositionAsync(place));
        }

        public ICommand BackCommand
        {
            get => new Command(async () => await NavigationService.GoBackAsync());
        }

        public ICommand NavigateToSearchLocationCommand
        {
            get => new Command(async () => await NavigateToSearchLocationAsync());
        }
        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Initialize(parameters);
        }

        public async Task Initialize(INavigationParameters parameters)
        {
            // Both checks read the same "data" entry with as, so at most one branch runs and any
            // other type does nothing.
            if(parameters["data"] as GooglePlace != null)
            {
                ChangeMapPositionAsync(parameters.GetValue<GooglePlace>("data"));
            }

            if(parameters["data"] as SelectLocationModel != null)
            {
                IsBusy = true;

                // The map is first centered on a fixed coordinate with a 0.1-degree span, before
                // the GPS lookup finishes.
                Maps.MoveToRegion(new MapSpan(new Position(-6.1753924, 106.8249641), 0.1, 0.1));

                //Set All Field
                SelectLocationModel selectLocationModel = parameters.GetValue<SelectLocationModel>("data");
                _nextCommand= selectLocationModel.NextCommand;

                IsArea = selectLocationModel.IsArea;
                TitleLabel = selectLocationModel.TitleLabel;

                // The GPS position is requested before the setting is checked, but it is used only
                // when AllowGpsLocation is true.
                var currentLocation = await _locationService.GetGpsLocation();

                //Check If Location is not Enable
                if (!SettingsService.AllowGpsLocation)
                {
                    await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                }
                else
                {
                    //Set Camera Position
                    double lat = currentLocation.Item1;
                    double lng = currentLocation.Item2;
                    int zoom = 18;

                    // Map span for the zoom level: 360 / 2^18 = 360 / 262144, about 0.00137
                    // degrees for both latitude and longitude.
                    double v = 360 / Math.Pow(2, zoom);

                    Maps.MoveToRegion(new MapSpan(new Position(lat, lng), v, v));
                    ((CustomMap)Maps).IsShowingUser = true;
                    ((CustomMap)Maps).HasZoomEnabled = true;

                    ((CustomMap)Maps).CameraIdled += (async (sender, e) => { await MapsIdled(sender, e); });

                    ((CustomMap)Maps).HasScrollEnabled = true;
                }

                // IsBusy is cleared whether or not GPS access was allowed.
                IsBusy = false;
            }
        }

        private async Task  MapsIdled(object sender, CameraIdledEventArgs e)
        {
            // The camera's target after it stops moving is the point that gets reverse-geocoded.
            await GetLocationNameAsync(e.Position.Target);
        }

        private void ChangeMapPositionAsync(GooglePlace place)
        {
            // Recenters on the place with a fixed 0.1-degree span, replacing the current zoom.
            Maps.MoveToRegion(new MapSpan(new Position(place.Latitude, place.Longitude), 0.1, 0.1));
        }

        private async Task NavigateToSearchLocationAsync()
        {
            await NavigationService.NavigateAsync("SearchLocationView");
        }

        public async Task GetLocationNameAsync(Position position)
        {
            try
            {                
                // The Maps key comes from settings, and the coordinates use InvariantCulture so
                // the decimal separator is always a dot.
                var place = await _googleMapsApiService.GetReverseGeocoding(position.Latitude.ToString(CultureInfo.InvariantCulture), position.Longitude.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);

                // _pickupPosition is updated in both branches. _placemark becomes null when the
                // lookup returns nothing, so AddLocationAsync then alerts instead of invoking the
                // callback.
                if (place != null)
                {
                    _pickupPosition = position;
                    _placemark = place;

                    Address = place.Address;
                    Area = place.AreaLevel3;
                }
                else
                {
                    Address = string.Empty;
                    Area = string.Empty;

                    _pickupPosition = position;
                    _placemark = null;
                }
            }
            catch
            {
                // On any exception, Address, Area and _placemark keep their previous values and
                // only an alert is shown.
                await DialogService.ShowAlertAsync("Please check your internet connection.", "Error", "OK");
            }
        }

        private async Task AddLocationAsync()
        {
            // Without a resolved placemark the callback is not invoked, and the user is asked to
            // choose a location.
            if (_placemark != null)
            {

                await _nextCommand.Invoke(_placemark);
            }
            else
            {
                await DialogService.ShowAlertAsync("Mohon Masukkan Lokasi anda.", "Info", "OK");
            }
        }
    }
}
