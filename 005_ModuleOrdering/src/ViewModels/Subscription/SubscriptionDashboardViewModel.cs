/*
 * Shows the signed-in user's pickup subscription status and runs the subscribe, change-address and
 * cancel flows. On navigation, Initialize takes the user from SettingsService.AuthData and
 * FetchSubscriptionInfo loads the subscription, setting StatusLangganan, ShowSubscribe and
 * ShowUnSubscribe from whether one exists, its ValidTillDate and IsAutoPayment. Subscribing and
 * editing both open SelectLocationView with a callback; the chosen placemark comes back into
 * AddLocationAsync or EditLocationAsync. Both of those first call CheckAvailabilityService, which
 * matches the placemark's AreaLevel3 against the coverage list, before moving to payment or
 * sending the edit. Cancelling sends the user id to the ordering service and reloads the status
 * when no error comes back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.GoogleMaps;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
using Prism.Common;
using Module.Core.Models.Maps;

namespace Module.Ordering.ViewModels.Subscription
{
    /// <summary>
    /// Holds the state the dashboard binds to; every status field is rewritten together by
    /// FetchSubscriptionInfo, so they always describe the same fetch.
    /// </summary>
    public class SubscriptionDashboardViewModel : ViewModelBase
    {
        private readonly IOrderingService _orderingService;
        /// <summary>
        /// Used here only to fetch the list of covered pickup areas.
        /// </summary>
        private readonly IMCService _mcService;

        /// <summary>
        /// Request object rebuilt on every cancel call, so no data carries over between attempts.
        /// </summary>
        private UnsubscribeCommand _unsubscribeVM;
        /// <summary>
        /// Snapshot of the user taken in Initialize; FetchSubscriptionInfo skips the service call
        /// while it is null.
        /// </summary>
        private Core.Models.User.UserInfo _userInfo;

        /// <summary>
        /// Edit request, rebuilt on every confirmed location change.
        /// </summary>
        private EditSubscriptionLocationCommand _viewmodel;

        /// <summary>
        /// Holds "Aktif" or "Tidak Aktif"; EditSubscriptionLocationAsync compares it to "Aktif"
        /// exactly, so changing these literals here also changes who may edit.
        /// </summary>
        private string _statusLangganan;

        public string StatusLangganan
        {
            get { return _statusLangganan; }
            set
            {
                _statusLangganan = value;
                RaisePropertyChanged(() => StatusLangganan);
            }
        }


        /// <summary>
        /// Never left null after a successful fetch, because FetchSubscriptionInfo puts a
        /// placeholder in place of a missing subscription.
        /// </summary>
        private SubscriptionInfoViewModel _subscriptionInfo;
        public SubscriptionInfoViewModel SubscriptionInfo
        {
            get { return _subscriptionInfo; }
            set
            {
                _subscriptionInfo = value;
                RaisePropertyChanged(() => SubscriptionInfo);
            }
        }


        private bool _showSubscribe;
        /// <summary>
        /// True when there is no subscription or it has expired.
        /// </summary>
        public bool ShowSubscribe
        {
            get { return _showSubscribe; }
            set
            {
                _showSubscribe = value;
                RaisePropertyChanged(() => ShowSubscribe);
            }
        }

        private bool _showUnSubscribe;
        /// <summary>
        /// True only for a current subscription with IsAutoPayment set, so a current one-off
        /// subscription shows neither button.
        /// </summary>
        public bool ShowUnSubscribe
        {
            get { return _showUnSubscribe; }
            set
            {
                _showUnSubscribe = value;
                RaisePropertyChanged(() => ShowUnSubscribe);
            }
        }



        public SubscriptionDashboardViewModel(IOrderingService orderingService, IMCService mCService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
            _mcService = mCService;
        }


        /// <summary>
        /// A new Command is built on every read of these properties; each one runs its async method
        /// when executed.
        /// </summary>
        public ICommand SubscribeCommand => new Command(async () => await SubscribeAsync());
        public ICommand EditLocationCommand => new Command(async () => await EditSubscriptionLocationAsync());
        public ICommand UnsubscribeCommand => new Command(async () => await UnsubscribeAsync());


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited, so OnNavigatedTo returns while the user and subscription are still
            // loading.
            Initialize();
        }

        public async Task Initialize()
        {
            _userInfo = SettingsService.AuthData;
            await FetchSubscriptionInfo();
        }

        public async Task SubscribeAsync()
        {
            // The callback travels inside the navigation data; AddLocationAsync runs only when
            // SelectLocationView invokes NextCommand with the chosen placemark.
            var validationData = new SelectLocationModel()
            {
                IsArea = false,
                TitleLabel = "Alamat Lengkap",
                NextCommand = new Func<GoogleReverseGeocoding, Task>(async (placemark) => await AddLocationAsync(placemark))
            };

            var navigationParams = new NavigationParameters();
            navigationParams.Add("data", validationData);
           
            await NavigationService.NavigateAsync("SelectLocationView", navigationParams);
        }

        public async Task EditSubscriptionLocationAsync()
        {
            // The status is "Aktif" for both auto-payment and one-off subscriptions, so either may
            // change its address; before the first fetch ends the status is null and the alert is
            // shown.
            if (StatusLangganan == "Aktif")
            {
                var validationData = new SelectLocationModel()
                {
                    IsArea = false,
                    TitleLabel = "Alamat Lengkap",
                    NextCommand = new Func<GoogleReverseGeocoding, Task>(async (placemark) => await EditLocationAsync(placemark))
                };

                var navigationParams = new NavigationParameters();
                navigationParams.Add("data", validationData);

                await NavigationService.NavigateAsync("SelectLocationView", navigationParams);
            }
            else
            {
                await DialogService.ShowAlertAsync("Anda Tidak memiliki langganan aktif", "Error", "OK");
            }
        }

        /// <summary>
        /// Unsubscribe *** Penonaktifan Langganan
        /// </summary>
        public async Task UnsubscribeAsync()
        {
            // A non-null result from the service carries an error message; null means the cancel
            // went through and the dashboard is refreshed.
            try
            {
                IsBusy = true;

                _unsubscribeVM = new UnsubscribeCommand()
                {
                    PayerId = SettingsService.AuthData.UserId
                };

                var result = await _orderingService.Unsubscribe(_unsubscribeVM, SettingsService.AuthAccessToken);

                if (result != null)
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
                }
                else
                {
                    await FetchSubscriptionInfo();
                }

                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                // Authentication failures are passed to the base class's CheckAuthentication
                // instead of showing the generic alert.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }
        }

        /// <summary>
        /// Guards against a null placemark before any coverage lookup.
        /// </summary>
        private async Task AddLocationAsync(GoogleReverseGeocoding placemark)
        {
            if (placemark != null)
            {
                var availability = await CheckAvailabilityService(placemark);

                if (availability != null)
                {
                    // The matched area result only carries area levels, so the chosen address and
                    // coordinates are copied onto it; the payment screen reads them from this
                    // object.
                    availability.Address = placemark.Address;
                    availability.Latitude = placemark.Latitude;
                    availability.Longitude = placemark.Longitude;

                    var navigationParams = new NavigationParameters();
                    navigationParams.Add("data", availability);
                    // SubscriptionPaymentMethodViewModel reads this "data" entry only when it is
                    // an AreaResult.
                    await NavigationService.NavigateAsync("SubscriptionPaymentMethodView", navigationParams);
                }
                else
                {
                    await DialogService.ShowAlertAsync("Maaf, Area ini tidak dalam cakupan service kami.", "Info", "OK");
                }
            }
            else
            {
                await DialogService.ShowAlertAsync("Mohon Masukkan Lokasi anda.", "Info", "OK");
            }
        }

        /// <summary>
        /// Walks the coverages in order and, for each one, takes the first placemark area with the
        /// same AreaLevel3, so coverage order decides the result. Example: coverages [A, B] and
        /// placemark areas [B, A] return the placemark's A entry, because coverage A is checked
        /// first.
        /// </summary>
        private async Task<GoogleReverseGeocoding.AreaResult> CheckAvailabilityService(GoogleReverseGeocoding placemark)
        {
            try
            {
                IsBusy = true;

                var coverages = await _mcService.GetCoverageSubscriptionPickupAsync(SettingsService.AuthAccessToken);
                
                // A null coverage list falls through to null, which callers report as an uncovered
                // area.
                if (coverages != null)
                {
                    foreach (var coverage in coverages)
                    {
                        var area = placemark.AreaResults.FirstOrDefault(x => x.AreaLevel3 == coverage.AreaLevel3);

                        if (area != null)
                            return area;
                    }
                }

                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                // A caught exception also ends in the null return, which callers treat the same as
                // no coverage.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Sends the new address for the current subscription and goes back one page when the
        /// service returns no error.
        /// </summary>
        private async Task EditLocationAsync(GoogleReverseGeocoding placemark)
        {
            try
            {
                IsBusy = true;

                if (placemark != null)
                {
                    var availability = await CheckAvailabilityService(placemark);

                    if (availability != null)
                    {
                        // Area levels come from the matched coverage entry, while address and
                        // coordinates come from the placemark itself.
                        _viewmodel = new EditSubscriptionLocationCommand()
                        {
                            Username = SettingsService.AuthData.Name,
                            Address = placemark.Address,
                            AreaLevel1 = availability.AreaLevel1,
                            AreaLevel2 = availability.AreaLevel2,
                            AreaLevel3 = availability.AreaLevel3,
                            AreaLevel4 = availability.AreaLevel4,
                            Latitude = placemark.Latitude,
                            Longitude = placemark.Longitude,
                            UserId = SettingsService.AuthData.UserId
                        };

                        var result = await _orderingService.EditSubscriptionLocation(_viewmodel, SettingsService.AuthAccessToken);

                        // A non-null result is an error whose message is shown, and the page stays
                        // open.
                        if (result != null)
                        {
                            await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
                            return;
                        }

                        await NavigationService.GoBackAsync();
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Maaf, Area ini tidak dalam cakupan service kami.", "Info", "OK");
                    }
                }
                else
                {
                    await DialogService.ShowAlertAsync("Mohon Masukkan Lokasi anda.", "Info", "OK");
                }

                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Picks one of three states: no subscription, expired, or current, the last split by
        /// IsAutoPayment.
        /// </summary>
        public async Task FetchSubscriptionInfo()
        {
            try
            {
                IsBusy = true;

                // With no user snapshot the service is not called and SubscriptionInfo keeps its
                // earlier value.
                if (_userInfo != null)
                {
                    SubscriptionInfo = await _orderingService.GetSubscriptionInfo(_userInfo.UserId, SettingsService.AuthAccessToken);
                }

                if (SubscriptionInfo == null)
                {
                    // Placeholder so bindings have an object; it marks the user as unsubscribed
                    // with auto-payment off.
                    SubscriptionInfo = new SubscriptionInfoViewModel()
                    {
                        UserId = _userInfo.UserId,
                        IsAutoPayment = false
                    };
                    ShowSubscribe = true;
                    ShowUnSubscribe = false;
                    StatusLangganan = "Tidak Aktif";
                }
                else
                {
                    // Expired means ValidTillDate is before the current UTC time. Example: a date
                    // one day ago gives "Tidak Aktif" with the subscribe button shown.
                    if (SubscriptionInfo.ValidTillDate < DateTime.UtcNow)
                    {
                        ShowSubscribe = true;
                        ShowUnSubscribe = false;
                        StatusLangganan = "Tidak Aktif";
                    }
                    else
                    {
                        ShowSubscribe = false;
                        // Status is "Aktif" either way; only auto-payment subscriptions get the
                        // cancel button.
                        if (SubscriptionInfo.IsAutoPayment)
                        {
                            ShowUnSubscribe = true;
                            StatusLangganan = "Aktif";
                        }
                        else
                        {
                            ShowUnSubscribe = false;
                            StatusLangganan = "Aktif";
                        }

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
                // Other errors are logged to App Center Crashes without any alert, leaving the
                // previous state on screen.
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
    }
}
