/*
 * Shows the signed-in user's orders that are waiting for payment. On navigation it reads the
 * stored auth data. Refresh then loads the list through IOrderingService into the bound
 * OrderSchedules property and toggles IsRefreshing for the refresh indicator. Tapping an order
 * opens the order details page, passing the order id under the data key.
 */
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Services;
using Prism.Navigation;

using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Module.Ordering.Models;
using System.Threading.Tasks;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        private UserInfo _userInfo;

        /// <summary>
        /// Models.OrderViewModel is qualified because this page view model has the same simple
        /// name.
        /// </summary>
        private IEnumerable<Models.OrderViewModel> _orderSchedule;
        private readonly IOrderingService _orderingService;

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
        
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public OrderViewModel(
            IOrderingService orderingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) 
            : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
        }

        public IEnumerable<Models.OrderViewModel> OrderSchedules
        {
            get => _orderSchedule;
            set
            {
                _orderSchedule = value;
                RaisePropertyChanged(() => OrderSchedules);
            }
        }

        public ICommand RefreshCommand => new Command(async () => await Refresh());
        public ICommand ViewOrderDetailsCommand => new Command<int>(async (id) => await ViewOrderDetails(id));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs on every arrival at the page, so coming back from the details page reloads the
            // list.
            Initialize();
        }

        public async Task Initialize()
        {
            _userInfo = SettingsService.AuthData;

            await Refresh();
        }

        public async Task Refresh()
        {
            try
            {
                IsRefreshing = true;

                // Without stored auth data the request is skipped and the previous list is kept.
                if (_userInfo != null) 
                {
                    // A bad request comes back from the service as null and replaces the list with
                    // null.
                    OrderSchedules = await _orderingService.GetWaitingPaymentOrdersByUserId(_userInfo.UserId, SettingsService.AuthAccessToken);
                }
                
                IsRefreshing = false;
            }
            catch (ServiceAuthenticationException e) 
            {   
                // After CheckAuthentication in ViewModelBase runs, the list is not reloaded here.
                IsRefreshing = false;
                // Update auth token if expired
                await CheckAuthentication();
            }
            catch (Exception exception)
            {
                IsRefreshing = false;
                // Any other failure is reported to App Center and the previous list is kept.
                Crashes.TrackError(exception);
            }
        }
       
        private async Task ViewOrderDetails(int id)
        {
            var navigationParameters = new NavigationParameters();
            // The id travels under the key data, so the details page has to read it with that same
            // key.
            navigationParameters.Add("data", id);
            await NavigationService.NavigateAsync(nameof(Views.Orders.OrderDetailsView), navigationParameters);
        }
    }
}
