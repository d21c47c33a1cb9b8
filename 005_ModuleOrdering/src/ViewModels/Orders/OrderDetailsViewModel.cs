/*
 * Loads one order by id and presents it. It fetches the order, queries the payer and recipient
 * users, and builds the order description. It then works out from the statuses and the current
 * user whether the user is buying and whether the payment action should be offered. Totals are
 * accumulated from the order items. The commands open either the item list or the payment-method
 * screen, and the payment screen is reachable only by the payer of an order in an active status.
 */
using Module.Core.ViewModels.Base;
using Module.Ordering.Exceptions;
using Module.Ordering.Extensions;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Module.Identity.Services;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Identity.Models;
using Microsoft.AppCenter.Crashes;
using Module.Core.Exceptions;
using Module.Core.Services.User;
using System.Threading.Tasks;
using System;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults to buy mode. InitState only sets it false for a non-payer, or sets it from the
        /// payer check when a schedule pickup exists.
        /// </summary>
        bool _isBuy = true;
        decimal _totalAmount = 0;
        decimal _totalFee = 0;
        decimal _totalCsr = 0;
        bool _isProgressButtonVisible;
        private User _payerDetail;
        private User _sellerDetail;

        private readonly IOrderingService _orderingService;
        private readonly IIdentityService _identityService;
        private OrderDetail _orderDetail;
        private Order _order;

        public User PayerDetail
        {
            get => _payerDetail;
            set
            {
                _payerDetail = value;
                RaisePropertyChanged(() => PayerDetail);
            }
        }

        public User SellerDetail
        {
            get => _sellerDetail;
            set
            {
                _sellerDetail = value;
                RaisePropertyChanged(() => SellerDetail);
            }
        }

        public OrderDetail OrderDetail
        {
            get => _orderDetail;
            set
            {
                _orderDetail = value;
                RaisePropertyChanged(() => OrderDetail);
            }
        }

        public Order Order
        {
            get => _order;
            set
            {
                _order = value;
                RaisePropertyChanged(() => Order);
            }
        }

        public decimal TotalAmount { get => _totalAmount; set { _totalAmount = value; RaisePropertyChanged(() => TotalAmount); } }
        public decimal TotalFee { get => _totalFee; set { _totalFee = value; RaisePropertyChanged(() => TotalFee); } }
        public decimal TotalCsr { get => _totalCsr; set { _totalCsr = value; RaisePropertyChanged(() => TotalCsr); } }
        public bool IsProgressButtonVisible { get => _isProgressButtonVisible; set { _isProgressButtonVisible = value; RaisePropertyChanged(() => IsProgressButtonVisible); } }
        public bool IsBuy
        {
            get { return _isBuy; }
            set
            {
                _isBuy = value;
                RaisePropertyChanged(() => IsBuy);
            }
        }
        public ICommand ViewOrderItemsCommand => new Command(async () => await ViewOrderItems());
        public ICommand ProcessCommand => new Command(async () => await ProcessAsync());
        #region Constructor
        public OrderDetailsViewModel(
            IOrderingService orderingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IIdentityService identityService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _identityService = identityService;
            _orderingService = orderingService;
        }

        #endregion

        #region State
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Initialize(parameters);
        }
        private async Task Initialize(INavigationParameters parameters)
        {
            try
            {
                var data = parameters.GetValue<int>("data");
                // An id of 0 means no order was passed, so nothing is loaded and every property
                // keeps its default.
                if (data != 0)
                {
                    Order = await _orderingService.GetOrderDetailsByOrderIdAsync(data, SettingsService.AuthAccessToken);
                    // Asks for both parties at once. The Single calls below throw unless exactly
                    // one returned user matches each id, and that exception is logged by the
                    // general catch.
                    var user = await _identityService.QueryUsers(new UsersQueryViewModel { UserIds = new string[] { Order.PayerId, Order.RecipientId } });
                    OrderDetail = new OrderDetail();
                    OrderDetail.ToViewModel(Order.Description);
                    if (user != null)
                    {
                        PayerDetail = user.Single(x => x.Id == Order.PayerId);
                        SellerDetail = user.Single(x => x.Id == Order.RecipientId);
                    }
                    // Raised again after ToViewModel has run on the assigned instance and the
                    // users are set, so bindings re-read the detail object.
                    RaisePropertyChanged(() => OrderDetail);
                    InitState();
                    // Totals add onto the current values and are not reset first. For example, an
                    // item with quantity 2, price 5 and Csr 1 adds 10 to TotalAmount and 2 to
                    // TotalCsr.
                    Order.OrderItems.ForEach(x =>
                    {
                        TotalCsr += x.Quantity * x.Csr;
                        TotalFee += x.Quantity * x.TippingFeeAmount;
                        TotalAmount += x.Quantity * x.PricePerQuantity;
                    });
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                _ = ex.Message;
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        private async Task ViewOrderItems()
        {
            var param = new NavigationParameters
                {
                    { "data", Order.OrderItems },
                    { "isbuy", IsBuy }
                };
            await NavigationService.NavigateAsync(nameof(Views.OrderDetailsItemView), param);
        }
        /// <summary>
        /// The progress button is shown only to the payer, and only while the order is in progress,
        /// submitted, or waiting for payment. With a schedule pickup, its own status must also be
        /// in progress or waiting for payment.
        /// </summary>
        private void InitState()
        {
            IsProgressButtonVisible = false;
            if (Order != null)
            {
                switch (Order.OrderStatus.Name)
                {
                    case "inprogress":
                    case "submitted":
                    case "waitingpayment":
                    {
                        if (Order.SchedulePickup != null)
                        {
                            // With a schedule pickup, the mode follows the payer check in every
                            // case. The button then also depends on the pickup's own status.
                            IsBuy = Order.PayerId == SettingsService.AuthData.UserId;
                            switch (Order.SchedulePickup.SchedulePickupStatus.Name)
                            {
                                case "inprogress":
                                case "waitingpayment":
                                    {
                                        if (Order.PayerId == SettingsService.AuthData.UserId)
                                            IsProgressButtonVisible = true;
                                    }
                                    break;
                            };
                        }
                        else
                        {
                            if (Order.PayerId == SettingsService.AuthData.UserId)
                            {
                                IsProgressButtonVisible = true;
                                IsBuy = true;
                            }
                            else
                                IsBuy = false;
                        }

                    }
                    break;
                    default:
                        // For any other order status, a payer keeps the current IsBuy value, which
                        // starts as true.
                        if (Order.PayerId != SettingsService.AuthData.UserId)
                            IsBuy = false;
                        break;
                }
            }

        }
        private async Task ProcessAsync()
        {
            // Uses the same active statuses and payer check as InitState. In every other case the
            // command does nothing, even if a view invokes it.
            switch (Order.OrderStatus.Name)
            {
                case "inprogress":
                case "submitted":
                case "waitingpayment":
                    {
                        if (Order.PayerId == SettingsService.AuthData.UserId)
                        {
                            var param = new NavigationParameters
                            {
                                { "data", Order.Id }
                            };
                            await NavigationService.NavigateAsync(nameof(Views.PaymentMethodView), param);
                        }
                    }
                    break;
            }

        }

        #endregion

    }

}
