/*
 * Backs a place-search screen. Typing into PickupText starts an autocomplete query biased by the
 * device's last GPS fix, and the results fill Places. Choosing a prediction through PlaceSelected
 * fetches its details and returns them to the previous page under the "data" key. OnNavigatedTo
 * must run before a selection is made, because it creates the collections that the later steps
 * write to. Until Initialize runs, searches are sent with (0, 0), and lookup failures are reported
 * to App Center rather than thrown.
 */
using Module.Core.Models.GoogleMaps;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Core.ViewModels.Maps
{
    public class SearchLocationViewModel : ViewModelBase
    {
        private readonly IGoogleMapsApiService _googleMapsApiService;
        private readonly ILocationService _locationService;
        /// <summary>
        /// Latitude and longitude of the last GPS fix; it stays (0, 0) until Initialize completes.
        /// </summary>
        private (double, double) currentLocation = (0, 0);

        private string _pickupText;
        private ObservableCollection<GooglePlaceAutoCompletePrediction> _place;
        private GooglePlaceAutoCompletePrediction _placeSelected;
        private ObservableCollection<GooglePlaceAutoCompletePrediction> _recentPlace;
        private bool _showRecentPlaces;

        public SearchLocationViewModel(IGoogleMapsApiService googleMapsApiService, INavigationService navigationService, ILocationService locationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _googleMapsApiService = googleMapsApiService;
            _locationService = locationService;
        }

        #region Public Properties
        public bool ShowRecentPlaces
        {
            get => _showRecentPlaces;
            set
            {
                _showRecentPlaces = value;
                RaisePropertyChanged(() => ShowRecentPlaces);
            }
        }

        public GooglePlaceAutoCompletePrediction PlaceSelected
        {
            get => _placeSelected;
            set
            {
                _placeSelected = value;
                RaisePropertyChanged(() => PlaceSelected);

                // A non-null prediction starts the detail lookup and the navigation at once. Null,
                // as set by CleanFields, only notifies the binding.
                if(_placeSelected != null)
                {
                    GetPlaceDetailCommand.Execute(_placeSelected);
                }
            }
        }
        
        public string PickupText
        {
            get => _pickupText;
            set
            {
                _pickupText = value;
                RaisePropertyChanged(() => PickupText);

                // Empty or null text skips the search, so CleanFields can reset the text without
                // issuing a query.
                if (!string.IsNullOrEmpty(_pickupText))
                {
                    GetPlacesCommand.Execute(_pickupText);
                }
            }
        }

        public ICommand GetPlacesCommand
        {
            // A new command is built on every read. The async lambda is not awaited by its caller,
            // so exceptions are caught here and sent to App Center Crashes.
            get => new Command<string>(async param =>
            {
                try
                {
                    await GetPlacesByName(param);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            });
        }

        public ICommand GetPlaceDetailCommand
        {
            get => new Command<GooglePlaceAutoCompletePrediction>(async param =>
            {
                try
                {
                    await GetPlacesDetail(param); 
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            });
        }

        public ObservableCollection<GooglePlaceAutoCompletePrediction> Places
        {
            get => _place;
            set
            {
                _place = value;
                RaisePropertyChanged(() => Places);
            }
        }

        public ObservableCollection<GooglePlaceAutoCompletePrediction> RecentPlaces
        {
            get => _recentPlace;
            set
            {
                _recentPlace = value;
                RaisePropertyChanged(() => RecentPlaces);
            }
        }
        #endregion

        #region Override Method
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // New collections on each arrival drop results and recent places from earlier visits,
            // and the recent list starts hidden.
            Places = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
            RecentPlaces = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
            ShowRecentPlaces = false;
        }
        #endregion

        #region Public Method
        public async Task Initialize()
        {
            currentLocation = await _locationService.GetLastGpsLocation();
        }
        #endregion

        #region Method Command
        public async Task GetPlacesByName(string placeText)
        {
            // Coordinates are formatted with InvariantCulture so the decimal separator is always a
            // dot, e.g. 106.82 rather than 106,82 under a comma culture.
            var result = await _googleMapsApiService.GetPlaces(placeText, currentLocation.Item1.ToString(CultureInfo.InvariantCulture), currentLocation.Item2.ToString(CultureInfo.InvariantCulture));

            var places = result.AutoCompletePlaces;

            if (places != null)
            {
                // An empty result keeps the previous Places list, and the line below switches to
                // recent places instead.
                if(places.Count > 0) 
                    Places = new ObservableCollection<GooglePlaceAutoCompletePrediction>(places);
            }

            ShowRecentPlaces = places == null || places.Count == 0;
        }

        public async Task GetPlacesDetail(GooglePlaceAutoCompletePrediction placeA)
        {
            // Only when details are found is the prediction added to RecentPlaces and the page
            // left; a null result leaves the screen unchanged.
            var place = await _googleMapsApiService.GetPlaceDetails(placeA.PlaceId);

            if(place != null)
            {
                RecentPlaces.Add(placeA);

                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    {"data", place },
                });

                // Fields are reset after GoBackAsync returns, so the view starts clean if it is
                // shown again.
                CleanFields();
            }
        }

        #endregion

        private void CleanFields()
        {
            PickupText = string.Empty;
            ShowRecentPlaces = true;
            PlaceSelected = null;
        }
    }
}
