/*
 * Loads the details of a paid prepaid electricity bill for display. On navigation, the "data"
 * parameter is sent to the biller service as a transaction id, along with the stored access token,
 * and a successful result is exposed through PrepaidModel for binding. IsBusy is raised while
 * loading and cleared on each exit path. Errors in the service reply are shown as alerts,
 * authentication exceptions go to CheckAuthentication, and other exceptions are tracked and
 * alerted. CloseCommand returns to the navigation root.
 */
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    public class BillerPrepaidElectricityPaidViewModel : ViewModelBase
    {
        private readonly IBillerService _billerService;

        private PLNPrepaidResponseViewModel _prepaidModel;
        public PLNPrepaidResponseViewModel PrepaidModel
        {
            get => _prepaidModel;
            set
            {
                _prepaidModel = value;
                // Notifying here lets the bound page refresh once the details arrive.
                RaisePropertyChanged(() => PrepaidModel);
            }
        }

        public BillerPrepaidElectricityPaidViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _billerService = billerService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Initialize(parameters);
        }

        private async Task Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                string data = parameters.GetValue<string>("data");
                // A null or empty id skips the request, leaving PrepaidModel unchanged while
                // IsBusy is still cleared.
                if (!string.IsNullOrEmpty(data))
                {
                    // The transaction id comes from the navigation payload, and the vendor is
                    // fixed in code.
                    RequestPrepaidElectricityDetailsCommand command = new RequestPrepaidElectricityDetailsCommand
                    {
                        TrxId = data,
                        Vendor = "e2pay"
                    };

                    var response = await _billerService.GetPrepaidElectricityDetails(command, SettingsService.AuthAccessToken);
                    // Item1 holds a service error and Item2 the model, so a null Item1 means
                    // success.
                    if (response.Item1 == null)
                    {
                        PrepaidModel = response.Item2;
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(response.Item1.Message, "Error", "Ok");
                    }
                }

                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                // Authentication failures go to the base class check rather than to the connection
                // alert.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                // Other failures are reported to App Center and told to the user.
                IsBusy = false;
                Crashes.TrackError(ex);
                await DialogService.ShowAlertAsync("Please check your internet connection.", "Error", "Ok");
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            // This returns to the root page of the stack, not only to the previous page.
            await NavigationService.GoBackToRootAsync();
        }

    }
}
