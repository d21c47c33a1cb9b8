/*
 * Shows the subscription price and creates a new pickup subscription for the area result passed in
 * from the dashboard. Initialize stores that area result and loads the price. SubscriptionCommand,
 * given "true" or "false" for recurring payment, builds the create request and opens PinView with
 * a callback; PinActionAsync adds the PIN and sends the request. The final payment outcome comes
 * as SignalR messages through handlers attached in the constructor and removed in Destroy, which
 * show an alert and navigate away.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.SignalR;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.SignalRHub;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Common;
using Prism.Navigation;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
namespace Module.Ordering.ViewModels.Subscription
{
    public class SubscriptionPaymentMethodViewModel : ViewModelBase
    {
        private readonly IOrderingService _orderingService;
        private readonly ISignalRService _signalRService;
        /// <summary>
        /// The handlers are kept in fields so Destroy can detach the same delegate instances; a new
        /// lambda there would not match and would leave the handlers attached.
        /// </summary>
        private readonly Func<string, Task> _errorHandler;
        private readonly Func<string, Task> _successHandler;
        /// <summary>
        /// Stays null when the navigation data is not an AreaResult, which SubscribeAsync reports
        /// as "Data in Null".
        /// </summary>
        private GoogleReverseGeocoding.AreaResult _placemark;
        /// <summary>
        /// Built in SubscribeAsync and completed with the PIN in PinActionAsync; it is shared
        /// between the two steps.
        /// </summary>
        private CreatePickupSubscriptionCommand _viewmodel;

        private decimal _subscriptionPrice;
        public decimal SubscriptionPrice
        {
            get { return _subscriptionPrice; }
            set
            {
                _subscriptionPrice = value;
                RaisePropertyChanged(() => SubscriptionPrice);
            }
        }



        public SubscriptionPaymentMethodViewModel(ISignalRService signalRService, IOrderingService orderingService, INavigationService navigationService, 
                                                    ISettingsService settingsService, IDialogService dialogService, IUserService userService) : 
                                                    base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
            _signalRService = signalRService;

            _errorHandler = async (string message) => await FailedAsync(message);
            _successHandler = async (string message) => await SuccessAsync(message);

            // Attached for the whole life of this view model, so payment results arrive even while
            // PinView is on top.
            _signalRService.ErrorCommand += _errorHandler;
            _signalRService.SuccessCommand += _successHandler;
        }

        public override void Destroy()
        {
            base.Destroy();
            _signalRService.ErrorCommand -= _errorHandler;
            _signalRService.SuccessCommand -= _successHandler;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Initialize(parameters);
        }

        public async Task Initialize(INavigationParameters parameters)
        {
            // The type check avoids a failed cast when "data" is missing or of another type.
            if(parameters["data"] is GoogleReverseGeocoding.AreaResult)
            {
                _placemark = parameters.GetValue<GoogleReverseGeocoding.AreaResult>("data");
            }

            await GetSubscriptionPrice();
        }

        /// <summary>
        /// The parameter must be "true" or "false" in any case, since bool.Parse throws on any
        /// other text.
        /// </summary>
        public ICommand SubscriptionCommand => new Command<string>(async (isRecurring) => await SubscribeAsync(isRecurring));

        public async Task SubscribeAsync(string isRecurring)
        {
            if (_placemark != null)
            {
                _viewmodel = new CreatePickupSubscriptionCommand()
                {
                    IsRecurringPayment = bool.Parse(isRecurring),
                    Username = SettingsService.AuthData.Name,
                    Phone = SettingsService.AuthData.PhoneNumber,
                    Address = _placemark.Address,
                    AreaLevel1 = _placemark.AreaLevel1,
                    AreaLevel2 = _placemark.AreaLevel2,
                    AreaLevel3 = _placemark.AreaLevel3,
                    AreaLevel4 = _placemark.AreaLevel4,
                    Latitude = _placemark.Latitude,
                    Longitude = _placemark.Longitude,
                    PayerId = SettingsService.AuthData.UserId

                };

                // The PIN page gets a callback that returns whether the PIN step succeeded.
                var validationData = new PinModel
                {
                    Title = "Enter PIN Code",
                    NextCommand = new Func<string, Task<bool>>(async (pin) => await PinActionAsync(pin))
                };
                var navigationParams = new NavigationParameters();
                navigationParams.Add("data", validationData);

                await NavigationService.NavigateAsync("PinView", navigationParams);
            }
            else
            {
                await DialogService.ShowAlertAsync("Data in Null", "Error Occurred", "OK");
            }
        }


        /// <summary>
        /// On failure SubscriptionPrice keeps its previous value, which is 0 on first load.
        /// </summary>
        public async Task GetSubscriptionPrice()
        {
            try
            {
                IsBusy = true;

                SubscriptionPrice = await _orderingService.GetSubscriptionPrice(SettingsService.AuthAccessToken);
                
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false when the PIN page should stay open, as it does after a caught exception.
        /// </summary>
        private async Task<bool> PinActionAsync(string pin)
        {
            try
            {
                // Guards against a PIN arriving before SubscribeAsync has built the request.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Data in Null", "Error Occurred", "OK");
                    return false;
                }

                // The same request is reused on each attempt, so a retry only replaces the PIN.
                _viewmodel.Pin = pin;

                var result = await _orderingService.CreateNewSubscriptionPickup(_viewmodel, SettingsService.AuthAccessToken);

                // A non-null result carries the service's error message; true only means the
                // create call returned no error, and the payment result arrives later through the
                // SignalR handlers.
                if (result != null)
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
                    return false;
                }
                return true;
            }
            catch (ServiceAuthenticationException)
            {
                // Auth failures go to CheckAuthentication and then fall through to the false
                // return.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }

            return false;
        }

        /// <summary>
        /// On a success message it shows a confirmation and returns to the root page, clearing the
        /// subscription flow from the stack.
        /// </summary>
        private async Task SuccessAsync(string message)
        {
            JsonConvert.DeserializeObject<SubscriptionPaymentSucceedIntegrationEvent>(message);
            await DialogService.ShowAlertAsync("Anda berhasil subscribe pickup sampah.");
            await NavigationService.GoBackToRootAsync();
        }

        private async Task FailedAsync(string message)
        {
            // The failure event's Message is shown as is, then one page is popped.
            var failedResult = JsonConvert.DeserializeObject<SubscriptionPaymentFailedIntegrationEvent>(message);
            await DialogService.ShowAlertAsync(failedResult.Message);
            await NavigationService.GoBackAsync();
        }
    }
}
