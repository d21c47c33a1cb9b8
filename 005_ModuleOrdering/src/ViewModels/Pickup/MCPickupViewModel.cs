/*
 * Drives a map screen that follows the device position and lists nearby subscriptions for the
 * signed-in mobile collector. Initialize loads the collector record into MCData and centres the
 * map. Refresh and the working-mode timer read the GPS position, move the camera and call
 * GetScheduleAsync. GetScheduleAsync reverse-geocodes the position and asks the ordering service
 * for subscriptions in the collector's AreaLevel3. On the main thread it then replaces the pins
 * and Schedules and sets the two range flags. GetScheduleAsync reads MCData, so MCData must be
 * loaded first.
 */
using Module.Core.Controls;
using Module.Core.Enums;
using Module.Core.Exceptions;
using Module.Core.Models.Maps;
using Module.Core.Models.SignalR;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Module.Ordering.Views.Payment;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using static Module.Core.Models.GoogleMaps.GoogleReverseGeocoding;

namespace Module.Ordering.ViewModels.Pickup
{
    public class MCPickupViewModel : ViewModelBase
    {
        /// <summary>
        /// The map control bound to the view; this view model moves its camera and fills its pins.
        /// </summary>
        private CustomMap _maps;

        private bool _isTracking;
        private bool _isInServiceRange;
        private bool _isSubscriptionAvailableInRange;
        private bool _isRefreshing;

        /// <summary>
        /// Holds the collector loaded in Initialize; GetScheduleAsync reads its AreaLevel3 and
        /// IsVerified.
        /// </summary>
        private MobileCollector _mcData;
        private ObservableCollection<SubscriptionViewModel> _schedules;

        private readonly ILocationService _locationService;
        private readonly IOrderingService _orderingService;
        private readonly IMCService _mcService;
        private readonly IGoogleMapsApiService _googleMapsApiService;
        public MCPickupViewModel(IGoogleMapsApiService googleMapsApiService, ILocationService locationService, INavigationService navigationService, IOrderingService orderingService, IMCService mcService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _googleMapsApiService = googleMapsApiService;
            _locationService = locationService;
            _orderingService = orderingService;
            _mcService = mcService;

            // The map and the list are created at construction, so bindings never see null before
            // Initialize runs.
            Maps = new CustomMap();
            _schedules = new ObservableCollection<SubscriptionViewModel>();
        }

        public ObservableCollection<SubscriptionViewModel> Schedules
        {
            get => _schedules;
            set
            {
                _schedules = value;
                RaisePropertyChanged(() => Schedules);
            }
        }

        public bool IsRefreshing {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }
        public MobileCollector MCData
        {
            get => _mcData;
            set
            {
                _mcData = value;
                RaisePropertyChanged(() => MCData);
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
        public bool IsTracking
        {
            get => _isTracking;
            set
            {
                _isTracking = value;
                RaisePropertyChanged(() => IsTracking);
            }
        }
        public bool IsInServiceRange
        {
            get => _isInServiceRange;
            set
            {
                _isInServiceRange = value;
                RaisePropertyChanged(() => IsInServiceRange);
            }
        }
        public bool IsSubscriptionAvailableInRange
        {
            get => _isSubscriptionAvailableInRange;
            set
            {
                _isSubscriptionAvailableInRange = value;
                RaisePropertyChanged(() => IsSubscriptionAvailableInRange);
            }
        }

        public ICommand RefreshCommand => new Command(async () => await Refresh());
        public ICommand WorkingToogledCommand => new Command(async () => await ToogleWorkingMode());
        public ICommand ScanQRCommand => new Command(async () => await ScanQRAsync());


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Initialize is not awaited, so the map may render before it is centred, and MCData
            // may still be null when a refresh starts.
            Initialize();
        }
        private async Task Initialize()
        {
            MCData = await _mcService.GetMCInfoByUserIdAsync(SettingsService.AuthData.UserId, SettingsService.AuthAccessToken);
            var (lat, lng) = await _locationService.GetGpsLocation();
            // The setting is checked after the location call; when GPS is not allowed, the map is
            // left unmoved.
            if (!SettingsService.AllowGpsLocation)
            {
                await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                return;
            }
            double latitude = lat;
            double longitude = lng;
            int ZoomLevel = 16;
            // The span divides the world's 360 degrees by 2 for each zoom level: 360 / 2^16 = 360
            // / 65536, about 0.0055 degrees for both latitude and longitude.
            double VISIBLE_CIRCLE_RADIUS_DESIRED = 360 / Math.Pow(2, ZoomLevel);
            Maps.MoveToRegion(new MapSpan(new Position(latitude, longitude), VISIBLE_CIRCLE_RADIUS_DESIRED, VISIBLE_CIRCLE_RADIUS_DESIRED));
            Maps.IsShowingUser = true;
            Maps.HasZoomEnabled = true;
            // Scrolling is turned off, so the user cannot pan away from the centred position.
            Maps.HasScrollEnabled = false;
        }
        public async Task ScanQRAsync()
        {
            await NavigationService.NavigateAsync("QRScanView");
        }
        /// <summary>
        /// Refreshes once, then starts a one-second timer. Device.StartTimer repeats while the
        /// callback returns true, so the timer stops at the first tick where IsTracking is false.
        /// </summary>
        private async Task ToogleWorkingMode()
        {
            await Refresh();
            int count = 0;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (IsTracking)
                {
                    // Each tick starts a background task and returns without waiting for that task
                    // to finish.
                    Task.Factory.StartNew(async () =>
                    {
                        var (lastLat, lastLng) = await _locationService.GetLastGpsLocation();
                        var (newLat, newLng) = await _locationService.GetGpsLocation();
                        // The camera and schedule work run only when the position differs from the
                        // last fix; an unchanged position does nothing on that tick.
                        if (lastLat != newLat || lastLng != newLng)
                        {
                            if (!SettingsService.AllowGpsLocation)
                            {
                                await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                                return;
                            }
                            count++;
                            CameraUpdate cameraUpdate = new CameraUpdate(new Position(newLat, newLng), 16);
                            // The map call is sent to the main thread because this code runs
                            // inside a background task.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Maps.SendMoveCamera(cameraUpdate);
                            });
                            await GetScheduleAsync(new Position(newLat, newLng));
                            count = 0;
                        }
                    });
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// IsRefreshing is cleared on the GPS-denied path and again after the schedule fetch
        /// completes.
        /// </summary>
        public async Task Refresh()
        {
            IsRefreshing = true;

            var (lat, lng) = await _locationService.GetGpsLocation();
            if (!SettingsService.AllowGpsLocation)
            {
                await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                IsRefreshing = false;
                return;
            }
            CameraUpdate cameraUpdate = new CameraUpdate(new Position(lat, lng), 16);

            Device.BeginInvokeOnMainThread(() =>
            {
                Maps.SendMoveCamera(cameraUpdate);
            });
            await GetScheduleAsync(new Position(lat, lng));
            IsRefreshing = false;
        }
        public async Task GetScheduleAsync(Position position)
        {
            try
            {
                // Coordinates use the invariant culture so the decimal separator is always '.'.
                // For example, -6.2 and 106.8 become "-6.2,106.8" in the request below, where a
                // comma-decimal culture would give "-6,2,106,8".
                var placemark = await _googleMapsApiService.GetReverseGeocoding(
                    position.Latitude.ToString(CultureInfo.InvariantCulture), position.Longitude.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);
                // A failed reverse geocode leaves the pins, the list and the flags unchanged.
                if (placemark != null)
                {
                    // _mcData is dereferenced here. If Initialize has not loaded it yet, the
                    // NullReferenceException goes to the general catch and is only tracked.
                    var result = await _orderingService.RetrieveAndNotifyNearbySubscription(
                        position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + position.Longitude.ToString(CultureInfo.InvariantCulture), _mcData.AreaLevel3, SettingsService.AuthAccessToken);

                    if (result != null)
                    {
                        // Results are shown only for a verified collector; otherwise the map and
                        // the list keep their previous contents.
                        if (_mcData.IsVerified)
                        {
                            // Schedules and Maps.Pins are bound to the UI, so they are changed on
                            // the main thread. Clearing them first drops the entries from the
                            // previous position.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Schedules.Clear();
                                Maps.Pins.Clear();

                                if (result.Count() > 0)
                                {
                                    result.ToList().ForEach(x =>
                                    {
                                        // Each subscription gets one pin, labelled with its phone
                                        // number and placed at its own coordinates, and is added
                                        // to Schedules in the same order.
                                        var pin = new Pin()
                                        {
                                            Label = x.Phone,
                                            Address = x.Address,
                                            Type = PinType.Place,
                                            Position = new Position(x.Latitude, x.Longitude),
                                        };
                                        Maps.Pins.Add(pin);
                                        Schedules.Add(x);
                                    });

                                    IsSubscriptionAvailableInRange = true;
                                    IsInServiceRange = true;
                                }
                                else
                                {
                                    // With no subscriptions nearby, the collector still counts as
                                    // in service range when any reverse-geocoded area has the same
                                    // AreaLevel3. Subscription availability is false either way.
                                    if (placemark.AreaResults.FirstOrDefault(x => x.AreaLevel3 == _mcData.AreaLevel3) != null)
                                    {
                                        IsInServiceRange = true;
                                    }
                                    else
                                    {
                                        IsInServiceRange = false;
                                    }
                                    IsSubscriptionAvailableInRange = false;
                                }
                            });
                            
                        }
                    }
                }
            }
            catch (ServiceAuthenticationException)
            {
                // Authentication failures go to the base class. Other errors are only tracked in
                // App Center and no dialog is shown, so a failing timer tick stays silent.
                await base.CheckAuthentication();
            }
            catch (Exception ex)
            {
                // IsRefreshing is not touched here; Refresh resets it after this method returns.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
