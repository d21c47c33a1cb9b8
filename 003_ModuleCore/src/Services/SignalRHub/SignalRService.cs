using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AppCenter.Crashes;
using Module.Core.Models.SignalR;
using Module.Core.Services.Settings;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Forms;

namespace Module.Core.Services.SignalRHub
{
    /// <summary>
    /// Connects the signed-in user to the notification hub (GlobalSetting.SignalRHubEndpoint, with
    /// the access token as bearer token). The hub calls these client methods, each with the event
    /// as JSON:
    /// "PaymentSucceeded" (PaymentSucceededIntegrationEvent, to the payer) opens PaymentSuccessView;
    /// "OrderCompleted" (PaymentSucceededIntegrationEvent, to the one paid) opens OrderCompletedView;
    /// "SchedulePickupValidateSuccess" (SchedulePickupValidateSuccessIntegrationEvent) opens
    /// PaymentConfirmationView;
    /// "Success" (e.g. SubscriptionPaymentSucceedIntegrationEvent) raises SuccessCommand;
    /// "Error" (PaymentRequestCancelledIntegrationEvent, SubscriptionPaymentFailedIntegrationEvent)
    /// raises ErrorCommand.
    /// </summary>
    public class SignalRService : ISignalRService
    {
        public const string PaymentSucceededMethod = "PaymentSucceeded";
        public const string OrderCompletedMethod = "OrderCompleted";
        public const string SchedulePickupValidateSuccessMethod = "SchedulePickupValidateSuccess";
        public const string SuccessMethod = "Success";
        public const string ErrorMethod = "Error";

        private readonly ISettingsService _settingsService;
        private readonly INavigationService _navigationService;
        private HubConnection _hubConnection;
        private string _connectionToken;

        public SignalRService(ISettingsService settingsService, INavigationService navigationService)
        {
            _settingsService = settingsService;
            _navigationService = navigationService;
        }

        public event Func<string, Task> ErrorCommand;
        public event Func<string, Task> SuccessCommand;

        /// <summary>
        /// Does nothing while signed out, or while a connection made for the same sign-in since the
        /// last reset of IsSignalRInitialized is still open (signing in as another user connects
        /// again, as that user). Otherwise builds a new connection. A hub that cannot be reached is
        /// reported and leaves IsSignalRInitialized false, so the next call tries again.
        /// </summary>
        public async Task ConnectAsync()
        {
            var token = _settingsService.AuthAccessToken;
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            if (_settingsService.IsSignalRInitialized && _hubConnection?.State == HubConnectionState.Connected && _connectionToken == token)
            {
                return;
            }

            await DisconnectAsync();

            var hubConnection = new HubConnectionBuilder()
                .WithUrl(GlobalSetting.Instance.SignalRHubEndpoint, options =>
                {
                    options.AccessTokenProvider = () => Task.FromResult(_settingsService.AuthAccessToken);
                })
                .WithAutomaticReconnect()
                .Build();

            hubConnection.On<string>(PaymentSucceededMethod, message =>
                NavigateAsync("PaymentSuccessView", JsonConvert.DeserializeObject<PaymentSucceededIntegrationEvent>(message)));
            hubConnection.On<string>(OrderCompletedMethod, message =>
                NavigateAsync("OrderCompletedView", JsonConvert.DeserializeObject<PaymentSucceededIntegrationEvent>(message)));
            hubConnection.On<string>(SchedulePickupValidateSuccessMethod, message =>
                NavigateAsync("PaymentConfirmationView", JsonConvert.DeserializeObject<SchedulePickupValidateSuccessIntegrationEvent>(message)));
            hubConnection.On<string>(SuccessMethod, message => RaiseAsync(SuccessCommand, message));
            hubConnection.On<string>(ErrorMethod, message => RaiseAsync(ErrorCommand, message));

            _hubConnection = hubConnection;
            _connectionToken = token;

            try
            {
                await hubConnection.StartAsync();
                _settingsService.IsSignalRInitialized = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task DisconnectAsync()
        {
            var hubConnection = _hubConnection;
            _hubConnection = null;

            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        /// <summary>
        /// Opens the result page over the main page, with the event as "data".
        /// </summary>
        private Task NavigateAsync(string page, object data)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var navigationParams = new NavigationParameters();
                navigationParams.Add("data", data);
                await _navigationService.NavigateAsync($"/CustomNavigationView/MainView/{page}", navigationParams);
            });
        }

        /// <summary>
        /// Runs every handler in turn on the main thread.
        /// </summary>
        private static Task RaiseAsync(Func<string, Task> command, string message)
        {
            var handlers = command?.GetInvocationList().Cast<Func<string, Task>>().ToList();
            if (handlers == null || handlers.Count == 0)
            {
                return Task.CompletedTask;
            }

            return Device.InvokeOnMainThreadAsync(async () =>
            {
                foreach (var handler in handlers)
                {
                    await handler(message);
                }
            });
        }
    }
}
