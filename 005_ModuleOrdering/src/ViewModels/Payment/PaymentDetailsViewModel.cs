/*
 * Loads an order from a scanned QR code, shows its items and totals, and then either claims the
 * order as seller or opens the payment method page. OnNavigatedTo starts Initialize without
 * awaiting it. Initialize parses the QR text as an order id, fetches the order, decides IsBuy,
 * builds SelectedVM and sums the item totals. ConfirmAsync reads SelectedVM to choose between
 * SetSellerAsync and navigating to PaymentMethodView with the order id. SelectedVM is the state
 * all of these steps share, and confirming before it has loaded does nothing.
 */
using Module.Catalog.Models;
using Module.Core.Enums;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Identity;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Ordering.ViewModels.Payment
{
    public class PaymentDetailsViewModel : ViewModelBase
    {
        private PaymentMethodModel _selectedVM;
        /// <summary>
        /// Holds the last command sent by SetSellerAsync; it is rebuilt on every call.
        /// </summary>
        private SetSellerDirectOrderCommand _viewmodel;

        private decimal _totalAmount;
        private decimal _totalAdminFee;
        private decimal _totalCsr;

        private bool _isBuy;

        private readonly IOrderingService _orderingService;

        public PaymentDetailsViewModel(IOrderingService orderingService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _orderingService = orderingService;
            _totalAmount = 0;
        }
        public bool IsBuy
        {
            get => _isBuy;
            set
            {
                _isBuy = value;
                RaisePropertyChanged(() => IsBuy);
            }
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
        public PaymentMethodModel SelectedVM
        {
            get => _selectedVM;
            set
            {
                _selectedVM = value;
                RaisePropertyChanged(() => SelectedVM);
            }
        }
        public ICommand ConfirmCommand => new Command(async () => await ConfirmAsync());
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Initialize is not awaited, so the page appears while the order is still loading; the
            // IsBusy flag set inside FetchOrder covers that wait.
            Initialize(parameters);
        }
        public async Task Initialize(INavigationParameters parameters)
        {
            // The type check skips the fetch when "data" holds anything other than a QRData,
            // including null.
            if (parameters["data"] is QRData)
            {
                var data = parameters.GetValue<QRData>("data");
                await FetchOrder(data);
            }
        }
        private async Task ConfirmAsync()
        {
            if(SelectedVM != null)
            {
                // The current user claims the order as seller when it has no seller yet or already
                // names this user as seller. Otherwise only the order id is passed on to
                // PaymentMethodView.
                if (string.IsNullOrEmpty(SelectedVM.SellerId) || SettingsService.AuthData.UserId == SelectedVM.SellerId)
                {
                    await SetSellerAsync();
                }
                else
                {
                    var parameters = new NavigationParameters();
                    parameters.Add("data", SelectedVM.OrderId);
                    await NavigationService.NavigateAsync("PaymentMethodView", parameters);
                }
            }
        }
        public async Task SetSellerAsync()
        {
            try
            {
                IsBusy = true;
                // With no selected order the id falls back to 0, and that value is sent to the
                // service as is.
                var orderId = SelectedVM?.OrderId;
                _viewmodel = new SetSellerDirectOrderCommand() 
                { 
                    OrderId = orderId ?? 0, 
                    SellerId = SettingsService.AuthData.UserId, 
                    SellerUsername = SettingsService.AuthData.Name 
                };

                var result = await _orderingService.SetSellerDirectOrder(_viewmodel, SettingsService.AuthAccessToken);
                // A null result counts as success. The absolute URI, which starts with "/", resets
                // the Prism navigation stack to the waiting-payment page. A non-null result
                // carries the message shown in the error alert.
                if(result == null)
                {
                    await NavigationService.NavigateAsync("/CustomNavigationView/MainView/WaitingPaymentView");
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error Occurred", "OK");
                }
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                await base.CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }
        }
        private async Task FetchOrder(QRData data)
        {
            try
            {
                IsBusy = true;
                // QR data must be a numeric order id; a non-numeric value throws FormatException,
                // which is reported to App Center and shown as an error.
                var order = await _orderingService.GetOrderDetailsByOrderIdAsync(Int32.Parse(data.Data), SettingsService.AuthAccessToken);
                // The user is the buyer when the order has no payer yet or the payer is this user.
                // For example, an empty PayerId gives true and another user's id gives false.
                // IsBuy is set before the mapping because ToDTO receives it.
                IsBuy = (string.IsNullOrEmpty(order.PayerId) || order.PayerId == SettingsService.AuthData.UserId)? true : false;
                var details = order.OrderItems.Select(x => x.ToDTO(IsBuy, false)).ToList();
                SelectedVM = new PaymentMethodModel()
                {
                    Name = order.Name,
                    OrderId = order.Id,
                    PayerId = order.PayerId,
                    PayerUsername = order.PayerUsername,
                    SellerId = order.RecipientId,
                    SellerUsername = order.Username,
                    PaymentMethod = order.PaymentMethod,
                    Items = details,
                };
                // Totals are computed only after SelectedVM is assigned, because
                // CalculateTotalAmount reads SelectedVM.Items.
                CalculateTotalAmount();
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                IsBusy = false;
                await base.CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }
        }
        
        /// <summary>
        /// Sums amount, CSR and fee over all items and publishes each total once. For example,
        /// items with TotalAmount 10 and 15 and TotalFee 1 and 2 give TotalAmount 25 and
        /// TotalAdminFee 3. An empty item list sets all three totals to 0.
        /// </summary>
        private void CalculateTotalAmount()
        {
            decimal totalAmount = 0;
            decimal totalCsr = 0;
            decimal totalFee = 0;
            SelectedVM.Items.ForEach(x => 
            { 
                totalAmount = totalAmount + x.TotalAmount;
                totalCsr = totalCsr + x.TotalCsr;
                totalFee = totalFee + x.TotalFee;
            });
            TotalAmount = totalAmount;
            TotalAdminFee = totalFee;
            TotalCsr = totalCsr;
        }
    }
}
