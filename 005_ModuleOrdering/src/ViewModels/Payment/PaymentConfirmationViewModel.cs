/*
 * Shows the amount and payment method of a validated pickup and submits the payment for it.
 * OnNavigatedTo stores the SchedulePickupValidateSuccessIntegrationEvent passed under the "data"
 * key and copies its amount and method into bindable properties. PayAsync later builds a
 * ProcessPaymentSchedulePickupCommand from that stored event and sends it with the access token
 * from settings. The stored event is the state the two methods share, so paying before any
 * navigation has supplied "data" only shows an error alert. Every path through PayAsync clears
 * IsBusy.
 */
using Module.Core.Enums;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.SignalR;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Timer = System.Timers.Timer;

namespace Module.Ordering.ViewModels.Payment
{
    public class PaymentConfirmationViewModel : ViewModelBase
    {
        private readonly IOrderingService _orderingService;

        private decimal _amount;
        private string _paymentMethod;

        /// <summary>
        /// Holds the event received on navigation. It stays null until a navigation supplies
        /// "data", and PayAsync will not pay while it is null.
        /// </summary>
        private SchedulePickupValidateSuccessIntegrationEvent _viewModel;

        public PaymentConfirmationViewModel(IOrderingService orderingService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var data = parameters.GetValue<SchedulePickupValidateSuccessIntegrationEvent>("data");
            // A navigation without "data" leaves the previously stored event and the displayed
            // values unchanged.
            if (data != null)
            {
                _viewModel = data;
                Amount = _viewModel.Amount;
                PaymentMethod = _viewModel.PaymentMethod;
            }
        }
        public decimal Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }
        public string PaymentMethod
        {
            get => _paymentMethod;
            set
            {
                _paymentMethod = value;
                RaisePropertyChanged(() => PaymentMethod);
            }
        }
        public ICommand PayCommand => new Command(async () => await PayAsync());
        public ICommand CloseCommand => new Command(async () => await CloseAsync());

        private async Task CloseAsync()
        {
            await NavigationService.GoBackAsync();
        }
        /// <summary>
        /// Sends the payment and reports failures in dialogs. A false service result shows the
        /// generic error, while a true result only clears IsBusy.
        /// </summary>
        private async Task PayAsync()
        {
            try
            {
                IsBusy = true;
                
                if (_viewModel == null)
                {
                    await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.",
                        "Error", "OK");
                    IsBusy = false;
                    return;
                }

                // The order id and payment method come from the stored event, not from the
                // bindable PaymentMethod property, so changing that property does not change what
                // is paid.
                var paymentCmd = new ProcessPaymentSchedulePickupCommand()
                {
                    OrderId = _viewModel.OrderId,
                    PaymentMethod = _viewModel.PaymentMethod,
                };

                var result = await _orderingService.ProcessPaymentSchedulePickup(paymentCmd, SettingsService.AuthAccessToken);
                if (!result)
                {
                    await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.",
                       "Error", "OK");
                }
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                // A ServiceAuthenticationException is passed to the base class's
                // CheckAuthentication instead of showing the generic error alert.
                IsBusy = false;
                await base.CheckAuthentication();
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center Crashes before the generic alert is
                // shown.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.",
                   "Error", "OK");
            }
        }
    }
}
