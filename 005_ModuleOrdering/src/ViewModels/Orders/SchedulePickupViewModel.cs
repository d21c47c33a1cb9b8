/*
 * Drives a multi-step schedule-pickup page: ScheduleAsync moves Step forward from 0 to 3 and
 * BackStepAsync moves it back. While Step is 1 the user pans the map, and each camera-idle event
 * reverse-geocodes the map centre into the pickup address, placemark and position. Leaving step 1
 * freezes the map. Step 3 builds a CreateSchedulePickupCommand from that placemark and position
 * plus the date, time and notes, and sends it through IOrderingService. Initialize runs only while
 * Step is 0 and itself advances to step 1; a place chosen on the search page comes back through
 * OnNavigatedTo to recentre the map.
 */
using Module.Core.Controls;
using Module.Core.Events;
using Module.Core.Exceptions;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Module.Ordering.ViewModels.Orders
{
    public class SchedulePickupViewModel : ViewModelBase
    {
        /// <summary>
        /// Wizard position: 0 before setup, 1 while the map can be panned, 2 and 3 after it is
        /// frozen; only step 3 submits.
        /// </summary>
        private int _step;
        private CustomMap _maps;
        private string _pickupAddress;
        /// <summary>
        /// Last reverse-geocoding result for the map centre; null when the lookup found nothing,
        /// which blocks submission at step 3.
        /// </summary>
        private GoogleReverseGeocoding _pickupPlacemark;
        /// <summary>
        /// Map centre of the latest lookup; updated even when no placemark was found.
        /// </summary>
        private Position _pickupPosition;
        private UserInfo _userInfo;

        // Input
        private DateTime _schedulePickupDate;
        private string _schedulePickupTime;
        private string _notes;

        private readonly IOrderingService _orderingService;
        private readonly IGoogleMapsApiService _googleMapsApiService;
        private readonly ILocationService _locationService;

        /// <summary>
        /// Constructor
        /// </summary>
        public SchedulePickupViewModel(
            ILocationService locationService,
            IOrderingService orderingService,
            IGoogleMapsApiService googleMapsApiService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _locationService = locationService;
            _googleMapsApiService = googleMapsApiService;
            _orderingService = orderingService;

            // Defaults the pickup date to the start of the next day: today's date plus one day,
            // with a zero time part.
            SchedulePickupDateTime = DateTime.Today.AddDays(1);
            Maps = new CustomMap();
        }

        #region -- Public property declaration --
        public UserInfo UserInfos
        { 
            get => _userInfo; 
            set
            {
                _userInfo = value;
                RaisePropertyChanged(() => UserInfos);
            }
        }
        public CustomMap Maps
        {
            get => _maps;
            set
            {
                _maps = value;
                RaisePropertyChanged(() => Maps);
            }
        }

        public int Step
        {
            get => _step;
            set
            {
                _step = value;
                RaisePropertyChanged(() => Step);
            }
        }

        public DateTime SchedulePickupDateTime
        {
            get => _schedulePickupDate;
            set
            {
                _schedulePickupDate = value;
                RaisePropertyChanged(() => SchedulePickupDateTime);
            }
        }

        public string SchedulePickupTime
        {
            get => _schedulePickupTime;
            set
            {
                _schedulePickupTime = value;
                RaisePropertyChanged(() => SchedulePickupTime);
            }
        }

        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        public string PickupAddress
        {
            get => _pickupAddress;
            set
            {
                _pickupAddress = value;
                RaisePropertyChanged(() => PickupAddress);
            }
        }

        #endregion

        #region -- Public command declaration --
        /// <summary>
        /// Only recentres the map; the pickup address changes when a camera-idle event is handled.
        /// </summary>
        public ICommand ChangeMapPositionCommand => new Command<GooglePlace>((place) => ChangeMapPositionAsync(place));
        public ICommand NavigateToSearchLocationCommand => new Command(async () => await NavigateToSearchLocationAsync());
        public ICommand ScheduleCommand => new Command(async () => await ScheduleAsync());
        public ICommand BackStepCommand => new Command(async () => await BackStepAsync());
        #endregion

        #region -- Overrides --
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back from the search screen moves the map to the chosen place; the wizard
            // itself is set up only once.
            if (parameters["data"] is GooglePlace place)
                ChangeMapPositionAsync(place);
            else if (Step == 0)
                Initialize();
        }
        #endregion

        /// <summary>
        /// Initialize module
        /// </summary>
        public async Task Initialize()
        {
            UserInfos = SettingsService.AuthData;
            // Item1 is used as latitude and Item2 as longitude when the map is centred below.
            var position = await _locationService.GetLastGpsLocation();

            if(!SettingsService.AllowGpsLocation)
            {
                await DialogService.ShowAlertAsync("Allow GPS Access to use",
                    "GPS Access",
                    "OK");

                // Returning here leaves Step at 0, so the next navigation to this page without a
                // place runs Initialize again.
                return;
            }

            // The 0.1 and 0.1 spans show about a tenth of a degree of latitude and of longitude
            // around the current position.
            Maps.MoveToRegion(new MapSpan(new Position(position.Item1, position.Item2), 0.1, 0.1));

            Maps.IsShowingUser = true;

            /// Get location address if user stop looking on map
            Maps.HasZoomEnabled = true;
            Maps.CameraIdled += async (sender, e) => await MapsIdled(sender, e);
            Maps.HasScrollEnabled = true;

            // Runs the step-0 branch at once, so after a successful setup the page is already at
            // step 1 with map scrolling on.
            await ScheduleAsync();
        }

        /// <summary>
        /// Handle map location changed
        /// </summary>
        /// <returns></returns>
        private async Task MapsIdled(object sender, CameraIdledEventArgs e)
        {
            // Target is the camera centre, so the pickup point is whatever lies under the map
            // centre when movement stops.
            await GetLocationNameAsync(e.Position.Target);
        }

        /// <summary>
        /// Handle map location changed
        /// </summary>
        /// <returns></returns>
        private void ChangeMapPositionAsync(GooglePlace place)
        {
            Maps.MoveToRegion(new MapSpan(new Position(place.Latitude, place.Longitude), 0.1, 0.1));
        }

        /// <summary>
        /// Navigate to search location page
        /// </summary>
        /// <returns></returns>
        private async Task NavigateToSearchLocationAsync()
        {
            await NavigationService.NavigateAsync(nameof(Core.Views.Maps.SearchLocationView));
        }

        /// <summary>
        /// Handle next step
        /// </summary>
        /// <returns></returns>
        private async Task ScheduleAsync()
        {
            // Each call advances exactly one step from 0 up to 3; step 3 never advances and either
            // leaves the page or stays there for another try.
            switch (Step)
            {
                case 0:
                    {
                        /// Get location address if user stop looking on map
                        Maps.CameraIdled += async (sender, e) => await MapsIdled(sender, e);
                        Maps.HasScrollEnabled = true;

                        Step += 1;
                    }
                    break;

                case 1:
                    {
                        Maps.CameraIdled -= async (sender, e) => await MapsIdled(sender, e);
                        // Turning scrolling off fixes the location chosen in step 1 before the
                        // later steps.
                        Maps.HasScrollEnabled = false;

                        Step += 1;
                    }
                    break;

                case 2:
                    {
                        Step += 1;
                    }
                    break;

                case 3:
                    {
                        // A null placemark means the last reverse geocoding found no address, so
                        // nothing is sent.
                        if(_pickupPlacemark != null)
                        {
                            // Area joins AreaLevel1 and AreaLevel2, and PickupAlias joins
                            // AreaLevel4 and AreaLevel3, each with ", " between; levels "X", "Y",
                            // "Z", "W" give Area "X, Y" and PickupAlias "W, Z". Coordinates come
                            // from _pickupPosition, not from the placemark.
                            var cmd = new CreateSchedulePickupCommand()
                            {
                                Address = PickupAddress,
                                Area = _pickupPlacemark.AreaLevel1 + ", " + _pickupPlacemark.AreaLevel2,
                                Description = Notes,
                                Latitude = _pickupPosition.Latitude,
                                Longitude = _pickupPosition.Longitude,
                                Name = "Schedule Pickup",
                                Username = UserInfos.Name,
                                PickupAlias = _pickupPlacemark.AreaLevel4 + ", " + _pickupPlacemark.AreaLevel3,
                                RecipientId = UserInfos.UserId,
                                ScheduledDate = SchedulePickupDateTime,
                                ScheduledTime = SchedulePickupTime
                            };

                            var response = await _orderingService.CreateNewSchedulePickup(cmd, SettingsService.AuthAccessToken);

                            if (!response)
                            {
                                await DialogService.ShowAlertAsync("Failed to schedule pickup",
                                    "Error",
                                    "OK");
                                // Breaking here keeps Step at 3 so the user can press schedule
                                // again.
                                break;
                            }

                            await DialogService.ShowAlertAsync("Thanks, Your order has been scheduled.",
                                "Success",
                                "OK");

                            /// Back to home page
                            await NavigationService.GoBackToRootAsync();
                        }
                        else
                        {
                            await DialogService.ShowAlertAsync("Schedule details is empty, if problem persist, restart your app.",
                                "Error",
                                "OK");
                        }

                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Get Location Name from Google
        /// </summary>
        public async Task GetLocationNameAsync(Position position)
        {
            try
            {
                // Invariant culture keeps '.' as the decimal separator, so a latitude of 14.5 is
                // sent as "14.5" even where the device culture would write "14,5".
                var response = await _googleMapsApiService.GetReverseGeocoding(
                    position.Latitude.ToString(CultureInfo.InvariantCulture),
                    position.Longitude.ToString(CultureInfo.InvariantCulture), 
                    SettingsService.GoogleMapsKey);

                if (response != null)
                {
                    _pickupPosition = position;
                    _pickupPlacemark = response;
                    PickupAddress = response.Address;
                    return;
                }

                // No result: the address is cleared and the placemark dropped, while the position
                // still moves to the new centre.
                PickupAddress = string.Empty;
                _pickupPosition = position;
                _pickupPlacemark = null;
            }
            catch
            {
                // Any exception from the lookup, not only a network failure, shows this alert and
                // leaves the previous address, placemark and position unchanged.
                await DialogService.ShowAlertAsync("Please check your internet connection.",
                   "Error",
                   "OK");
            }
        }

        /// <summary>
        /// handle back step
        /// </summary>
        /// <returns></returns>
        public async Task BackStepAsync()
        {
            // Step 1 leaves the page, steps 2 and 3 go back one, and step 0 or any other value
            // does nothing.
            switch (Step)
            {
                case 1:
                    {
                        await NavigationService.GoBackAsync();
                    }
                    break;

                case 2:
                    {
                        /// Get location address if user stop looking on map
                        Maps.CameraIdled += async (sender, e) => await MapsIdled(sender, e);
                        // Turning panning back on lets the user pick the location again once Step
                        // returns to 1.
                        Maps.HasScrollEnabled = true;

                        Step -= 1;
                    }
                    break;

                case 3:
                    {
                        Step -= 1;
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
