/*
 * Shows a map of MCP locations near the user. On each navigation it centres the map on a fixed
 * starting position and reads the last GPS location. If GPS use is allowed in settings and an
 * access token is stored, it fetches the MCP locations with that token, enables the user marker
 * and zoom, recentres on the user and adds a pin per location. If GPS is not allowed, it only
 * shows an alert. An authentication failure triggers the base class's authentication check, and
 * any other exception is reported to App Center.
 */
using Module.Core.Controls;
using Module.Core.Exceptions;
using Module.Core.Models.Location;
using Module.Core.Services.Dialog;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Module.Core.ViewModels.Maps
{
    public class NearbyMCPViewModel  : ViewModelBase
    {
        public NearbyMCPViewModel(ILocationService locationService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _locationService = locationService;
            Maps = new CustomMap();
        }

        private readonly ILocationService _locationService;

        public CustomMap Maps { get; set; }

        public System.Windows.Input.ICommand NavigateBackCommand
        {
            get => new Command(async () => await NavigateBackAsync());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Initialize is started without being awaited, so OnNavigatedTo returns while the map
            // loads; its exceptions are handled inside it.
            Initialize();
        }

        private async Task Initialize()
        {
            IsBusy = true;
            // The map gets a region with a 0.1-degree span before the GPS and network calls
            // finish.
            Maps.MoveToRegion(new MapSpan(new Position(-6.1753924, 106.8249641), 0.1, 0.1));

            try
            {
                var location = await _locationService.GetLastGpsLocation();

                if (!SettingsService.AllowGpsLocation)
                {
                    await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                }
                else
                {
                    var lat = location.Latitude;
                    var lon = location.Longitude;

                    // With no stored token, the map stays on the starting position and no pins are
                    // added.
                    if (!string.IsNullOrEmpty(SettingsService.AuthAccessToken))
                    {
                        var mcpLoc = await _locationService.GetMCPLocations(SettingsService.AuthAccessToken);
                        Maps.IsShowingUser = true;
                        Maps.HasZoomEnabled = true;
                        Maps.MoveToRegion(new MapSpan(new Position(lat, lon), 0.1, 0.1));
                        // Each location becomes a place pin labelled with the prefix; for example,
                        // label "A1" shows as "MCP A1".
                        mcpLoc.ForEach((Location x) =>
                       {
                           var pin = new Pin
                           {
                               Label = $"MCP {x.Label}",
                               Address = x.Address,
                               Type = PinType.Place,
                               Position = new Position(x.Latitude, x.Longitude)
                           };
                           Maps.Pins.Add(pin);
                       });
                    }
                }

                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
