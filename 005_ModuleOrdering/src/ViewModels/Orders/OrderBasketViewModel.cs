/*
 * Holds the order basket behind the ordering screen. The basket is filled in one of three ways:
 * from items picked on the catalogue screen, from an existing order fetched by the id carried in a
 * QR payload, or by editing item quantities in place. Every change to the list recomputes the
 * three totals and re-runs validation, so TotalAmount, TotalAdminFee, TotalCsr and IsValid always
 * follow the items. Confirmation sends one of two requests. A basket that still carries the
 * initial name issues a direct order and then shows the returned code on the QR screen. A fetched
 * order with any other name is sent as a schedule pickup.
 */
using Module.Catalog.Models;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using Module.Core.Services.Dialog;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Module.Core.Services.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;
using Module.Core.Models.User;
using Module.Core.Exceptions;
using Microsoft.AppCenter.Crashes;
using Module.Core.Models;
using Module.Core.Services.User;
using System;
using System.Collections.ObjectModel;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderBasketViewModel : ViewModelBase
    {
        public bool IsDorvenorEnabled => true;
        /// <summary>
        /// Starts as the direct-ordering marker and is only replaced by the fetched order's name in
        /// InitializeOrderState. ConfirmAsync compares it against the literal to choose which
        /// request to send.
        /// </summary>
        private string _name = "direct ordering";
        /// <summary>
        /// Counter that stops repeated AddItem calls. Only the call that raises it to 1 adds the
        /// item. UnlockSubs resets it to 0 one second later.
        /// </summary>
        private int _subsLock;
        private UserInfo _userInfo;
        private PaymentMethodModel _selectedVM;
        /// <summary>
        /// Keeps the last request built by ConfirmDirectOrderingAsync. It is rebuilt on every
        /// confirmation.
        /// </summary>
        private IssueDirectOrderCommand _viewmodel;
        private decimal _totalAmount = 0;
        private decimal _totalAdminFee = 0;
        private decimal _totalCsr = 0;
        private bool _isBuy;
        private bool _isValid;
        private ObservableCollection<OrderItemDTO> _orderItems;

        private readonly IOrderingService _orderingService;
        public OrderBasketViewModel(
            IOrderingService orderingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
            _orderItems = new ObservableCollection<OrderItemDTO>();

        }

        public decimal TotalAmount
        {
            get => _totalAmount;
            set
            {
                _totalAmount = value;
                RaisePropertyChanged(() => TotalAmount);
            }
        }
        public decimal TotalAdminFee
        {
            get => _totalAdminFee;
            set
            {
                _totalAdminFee = value;
                RaisePropertyChanged(() => TotalAdminFee);
            }
        }
        public decimal TotalCsr
        {
            get => _totalCsr;
            set
            {
                _totalCsr = value;
                RaisePropertyChanged(() => TotalCsr);
            }
        }
        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }
        public bool IsBuy
        {
            get { return _isBuy; }
            set
            {
                _isBuy = value;
                RaisePropertyChanged(() => IsBuy);
            }
        }
        public ObservableCollection<OrderItemDTO> OrderItems
        {
            get => _orderItems;
            set
            {
                _orderItems = value;
                RaisePropertyChanged(() => OrderItems);
            }
        }
        public PaymentMethodModel SelectedVM
        {
            get { return _selectedVM; }
            set
            {
                _selectedVM = value;
                RaisePropertyChanged(() => SelectedVM);
            }
        }
        public UserInfo UserInfos
        {
            get { return _userInfo; }
            set
            {
                _userInfo = value; RaisePropertyChanged(() => UserInfos);
            }
        }

        /// <summary>
        /// Each of these ICommand properties builds a new Command every time it is read. The item
        /// commands receive the tapped OrderItemDTO as their parameter.
        /// </summary>
        public ICommand ConfirmCommand => new Command(async () => await ConfirmAsync());
        public ICommand NavigateAddItemCommand => new Command(async () => await NavigateAddItem());
        public ICommand DeleteCommand => new Command<OrderItemDTO>(item => Delete(item));

        public ICommand AddItemQuantityCommand => new Command<OrderItemDTO>(item => AddItemQuantity(item));
        public ICommand DeleteItemQuantityCommand => new Command<OrderItemDTO>(item => DeleteItemQuantity(item));
        /// <summary>
        /// Empties the basket and then recomputes, so the totals drop to 0 and IsValid turns false.
        /// </summary>
        public ICommand ClearCommand => new Command(() => { OrderItems.Clear(); CalculateTotalAmount(); Validate(); });

        #region Methods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Initialize is started here without being awaited, so navigation finishes before any
            // order fetch completes.
            Initialize(parameters);
        }
        /// <summary>
        /// The "data" parameter's runtime type picks the action. A bool sets the buy/sell mode, for
        /// example when returning with the flag NavigateAddItem sent. An OrderItemDTO is merged
        /// into the basket. A QRData loads an existing order. Any other value, or no value, only
        /// refreshes UserInfos.
        /// </summary>
        public async Task Initialize(INavigationParameters parameters)
        {
            UserInfos = SettingsService.AuthData;
            if (parameters["data"] != null)
            {
                if (parameters["data"] is bool)
                    IsBuy = parameters.GetValue<bool>("data");
                else if (parameters["data"] is OrderItemDTO)
                    AddItem(parameters.GetValue<OrderItemDTO>("data"));
                else if (parameters["data"] is QRData)
                    await FetchOrder(parameters.GetValue<QRData>("data"));
            }

        }
        private async Task FetchOrder(QRData data)
        {
            try
            {
                IsBusy = true;
                // The QR payload must be a decimal integer order id. If it is not, Int32.Parse
                // throws, and the general catch below logs the error to App Center.
                var result = await _orderingService.GetOrderDetailsByOrderIdAsync(System.Int32.Parse(data.Data), SettingsService.AuthAccessToken);
                // Items take the mode InitializeOrderState settles on: buy for the payer, sell for
                // the seller, else the current mode.
                var items = result.OrderItems.Select(x => x.ToDTO(result.PayerId == UserInfos.UserId || (result.RecipientId != UserInfos.UserId && IsBuy), true)).ToList();
                SelectedVM = new PaymentMethodModel()
                {
                    Name = result.Name,
                    OrderId = result.Id,
                    PayerId = result.PayerId,
                    PayerUsername = result.PayerUsername,
                    PaymentMethod = result.PaymentMethod,
                    SellerId = result.RecipientId,
                    SellerUsername = result.Username,
                    Items = items
                };
                InitializeOrderState();
                IsBusy = false;
            }
            catch (ServiceAuthenticationException ex)
            {
                // Reading the message only discards the exception. Clearing IsBusy before
                // CheckAuthentication keeps the busy indicator from sticking.
                _ = ex.Message;
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                IsBusy = false;
                Crashes.TrackError(e);
            }
        }
        private void InitializeOrderState()
        {
            _name = SelectedVM.Name;
            // The existing collection is refilled instead of replaced, so views bound to
            // OrderItems get collection-change notifications.
            OrderItems.Clear();
            SelectedVM.Items.ForEach(x =>
            {
                OrderItems.Add(x);
            });
            CalculateTotalAmount();
            Validate();
            // Payer takes priority over seller. If the current user is neither, IsBuy keeps
            // whatever value it had before.
            if (!string.IsNullOrEmpty(SelectedVM.PayerId) && SelectedVM.PayerId == UserInfos.UserId)
            {
                IsBuy = true;
                return;
            }
            if (!string.IsNullOrEmpty(SelectedVM.SellerId) && SelectedVM.SellerId == UserInfos.UserId)
            {
                IsBuy = false;
                return;
            }
        }
        /// <summary>
        /// IsValid is true exactly when the basket has at least one item. The same value is
        /// returned so callers can branch on it.
        /// </summary>
        private bool Validate()
        {
            var isValid = ValidateOrderItems();
            IsValid = isValid;
            return IsValid;
        }
        private bool ValidateOrderItems() => OrderItems.Count > 0;
        public async Task NavigateAddItem()
        {
            // Passes the current mode on as a bool, the same shape Initialize accepts to set
            // IsBuy.
            var param = new NavigationParameters
            {
                { "data", IsBuy }
            };
            await NavigationService.NavigateAsync(nameof(Catalog.Views.MaterialMenuView), param);
        }
        public async Task ConfirmAsync()
        {
            // Totals are refreshed before either request is built, so the bound totals match the
            // items being sent.
            CalculateTotalAmount();
            if (_name == "direct ordering")
                await ConfirmDirectOrderingAsync();
            else
                await ConfirmSchedulePickupAsync();

        }
        public async Task ConfirmSchedulePickupAsync()
        {
            try
            {
                IsBusy = true;
                var isValid = Validate();
                if (isValid)
                {
                    // The current user is always sent as the payer, and the order id comes from
                    // the fetched order. That means this path needs SelectedVM to be set.
                    var viewmodel = new ProcessSchedulePickupCommand
                    {
                        OrderId = SelectedVM.OrderId,
                        Items = OrderItems.ToList(),
                        PayerId = UserInfos.UserId,
                        PayerUsername = UserInfos.Name
                    };
                    var response = await _orderingService.ProcessSchedulePickup(viewmodel, SettingsService.AuthAccessToken);
                    if (!response)
                        await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
                    // A false response from the service also marks the basket invalid. When
                    // validation fails, no request is sent and IsValid stays false.
                    isValid = response;
                }
                IsBusy = false;
                IsValid = isValid;
            }
            catch (ServiceAuthenticationException ex)
            {
                _ = ex.Message;
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                IsBusy = false;
                Crashes.TrackError(e);
            }
        }
        public async Task ConfirmDirectOrderingAsync()
        {
            try
            {
                IsBusy = true;
                var isValid = Validate();
                if (isValid)
                {
                    // A basket that did not come from a fetched order has no SelectedVM, so it
                    // sends order id 0.
                    var orderId = SelectedVM?.OrderId ?? 0;
                    // In buy mode the current user fills the payer fields. Otherwise the user
                    // fills the recipient fields, and the other party's fields are left unset.
                    if (IsBuy)
                    {
                        _viewmodel = new IssueDirectOrderCommand
                        {
                            OrderId = orderId,
                            Name = _name,
                            Items = OrderItems.ToList(),
                            PayerId = UserInfos.UserId,
                            PayerUsername = UserInfos.Name
                        };
                    }
                    else
                    {
                        _viewmodel = new IssueDirectOrderCommand
                        {
                            OrderId = orderId,
                            Name = _name,
                            Items = OrderItems.ToList(),
                            RecipientId = UserInfos.UserId,
                            RecipientUsername = UserInfos.Name
                        };
                    }
                    var response = await _orderingService.IssueDirectOrder(_viewmodel, SettingsService.AuthAccessToken);
                    // A non-empty response string counts as success. It is wrapped as the QR
                    // payload the QR screen displays.
                    if (!string.IsNullOrEmpty(response))
                    {
                        var data = new QRData()
                        {
                            Name = "DirectOrdering",
                            Data = response
                        };
                        var param = new NavigationParameters
                        {
                            { "data", data }
                        };

                        // The leading slash makes this an absolute Prism navigation, which
                        // replaces the navigation stack with main view and then the QR view.
                        await NavigationService.NavigateAsync($"/{nameof(Core.Views.CustomNavigationView)}/MainView/{nameof(Core.Views.QRView)}", param);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Order tidak berhasil terbentuk, mohon dicoba kembali.", "Error", "OK");
                    }


                }
                IsBusy = false;
                // In both catch paths below, IsValid is left at whatever value Validate set.
                IsValid = isValid;
            }
            catch (ServiceAuthenticationException ex)
            {
                _ = ex.Message;
                IsBusy = false;
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                IsBusy = false;
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Sums each item's precomputed totals. For example, items with TotalAmount 10 and 15 give
        /// 25. An empty basket gives 0 for all three totals.
        /// </summary>
        private void CalculateTotalAmount()
        {
            decimal totalAmount = 0;
            decimal totalCsr = 0;
            decimal totalFee = 0;
            OrderItems.ForEach(x =>
            {
                totalAmount += x.TotalAmount;
                totalCsr += x.TotalCsr;
                totalFee += x.TotalFee;
            });
            TotalAmount = totalAmount;
            TotalAdminFee = totalFee;
            TotalCsr = totalCsr;
        }
        public void AddItem(OrderItemDTO item)
        {
            // Two calls within one second of each other raise the counter to 2, so the second item
            // is dropped. Each call still schedules a reset.
            _subsLock++;
            if (_subsLock == 1)
            {
                // Items match when Name, OptionName and Identifier are all equal. Merging here
                // keeps at most one entry per key among the items added this way.
                var orderItem = OrderItems.SingleOrDefault(x => x.Name == item.Name && x.OptionName == item.OptionName && x.Identifier == item.Identifier);
                if (orderItem != null)
                {
                    // For example, an existing quantity of 2 plus an incoming 3 makes the incoming
                    // item carry 5. The old entry is removed, and the merged item is appended at
                    // the end of the list.
                    var qty = orderItem.Quantity + item.Quantity;
                    OrderItems.Remove(orderItem);
                    item.Quantity = qty;
                }
                // The item takes the basket's current mode, whatever mode it had on arrival.
                item.IsBuyMode = IsBuy;
                OrderItems.Add(item);
                CalculateTotalAmount();
                Validate();
            }
            // UnlockSubs is not awaited, so AddItem returns at once while the one-second reset
            // runs in the background.
            UnlockSubs();
        }
        private async Task UnlockSubs()
        {
            await Task.Delay(1000);
            _subsLock = 0;
        }
        public void Delete(OrderItemDTO item)
        {
            var orderItem = OrderItems.SingleOrDefault(x => x.Name == item.Name && x.OptionName == item.OptionName && x.Identifier == item.Identifier);
            // If nothing matches, the lookup yields null and Remove leaves the list unchanged.
            // Totals and validation are recomputed anyway.
            OrderItems.Remove(orderItem);
            CalculateTotalAmount();
            Validate();
        }
        public void AddItemQuantity(OrderItemDTO item)
        {
            var orderItem = OrderItems.SingleOrDefault(x => x.Name == item.Name && x.OptionName == item.OptionName && x.Identifier == item.Identifier);
            if (orderItem != null)
            {
                orderItem.Quantity += 1;
                // The tapped item's unit price is copied onto the stored entry along with the
                // quantity change.
                orderItem.PricePerQuantity = item.PricePerQuantity;
            }
            CalculateTotalAmount();
            Validate();
        }
        public void DeleteItemQuantity(OrderItemDTO item)
        {
            var orderItem = OrderItems.SingleOrDefault(x => x.Name == item.Name && x.OptionName == item.OptionName && x.Identifier == item.Identifier);
            if (orderItem != null)
            {
                var qty = orderItem.Quantity - 1;
                // Quantity never falls below 1. At quantity 1, 1 − 1 = 0 is clamped back to 1, so
                // removing the last unit needs the delete command instead.
                orderItem.Quantity = qty < 1 ? 1 : qty;
                orderItem.PricePerQuantity = item.PricePerQuantity;
            }
            CalculateTotalAmount();
            Validate();
        }
        #endregion

    }
}
