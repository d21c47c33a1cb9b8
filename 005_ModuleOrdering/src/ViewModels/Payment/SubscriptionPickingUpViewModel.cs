/*
 * Records a subscription pickup from a QR payload: OnNavigatedTo stores the QRData passed as
 * "data" and starts PickupAsync, which sends a CreatePickupHistoryCommand for the signed-in user
 * and then opens the pickup list with an error or success alert. Payloads not named
 * "SubscriptionPickup" send the user to the home view instead. CloseCommand returns to the root of
 * the navigation stack.
 */
using Microsoft.AppCenter.Crashes;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class SubscriptionPickingUpViewModel : ViewModelBase
    {

        /// <summary>
        /// Set only when navigation passes a non-null payload; PickupAsync reads it.
        /// </summary>
        private QRData _viewModel;
        private readonly IOrderingService _orderingService;
        public SubscriptionPickingUpViewModel(IOrderingService orderingService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var data = parameters.GetValue<QRData>("data");

            if (data != null)
            {
                _viewModel = data;
                // Not awaited, so OnNavigatedTo returns while the pickup request runs.
                Initialize();

            }
        }

        private async Task Initialize()
        {
            await PickupAsync();

        }

        private async Task PickupAsync()
        {
            try
            {
                // The name must match exactly; any other payload skips the request.
                if (_viewModel != null && _viewModel.Name == "SubscriptionPickup")
                {
                    // Data holds the subscription setting id as text, e.g. "42" gives 42;
                    // non-numeric text throws FormatException, which the general catch handles
                    // with an alert.
                    var command = new CreatePickupHistoryCommand
                    {
                        SubscriptionSettingId = int.Parse(_viewModel.Data),
                        MCUserId = SettingsService.AuthData.UserId
                    };
                    var result = await _orderingService.PickupSubscription(command, SettingsService.AuthAccessToken);
                    // A non-null result is an error carrying a message; both outcomes open the
                    // pickup list by absolute path, which resets the stack.
                    if (result != null)
                    {
                        await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
                        await NavigationService.NavigateAsync("/CustomNavigationView/MainView/HomeView/MCPickupView");
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Pickup berhasil", "Info", "OK");
                        await NavigationService.NavigateAsync("/CustomNavigationView/MainView/HomeView/MCPickupView");
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync("/CustomNavigationView/MainView/HomeView");
                }
            }
            catch (ServiceAuthenticationException)
            {
                // Authentication failures go to the session check with no alert.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }
        }

        public ICommand CloseCommand => new Command(async () =>
        {
            await CloseAsync();
        });


        private async Task CloseAsync()
        {
            await NavigationService.GoBackToRootAsync();
        }
    }
}
