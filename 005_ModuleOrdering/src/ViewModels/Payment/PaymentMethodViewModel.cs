/*
 * Drives the payment screen for one order. On arrival it requires GPS to be allowed,
 * reverse-geocodes the last GPS fix, loads the order whose id is passed as "data", totals its
 * items and loads the user's wallets for the geocoded province. PayCommand then sends the order
 * either to direct-order confirmation or to the schedule-pickup request, chosen by the loaded
 * order's name. Direct orders build a ConfirmDirectOrderCommand kept in a field: wallet methods
 * open a PIN page whose callback sends that command with the PIN, and the gateway method opens a
 * web page with generated HTML. Errors raised through the SignalR service's ErrorCommand show
 * their message and go back, and that subscription lasts until Destroy.
 */
using Microsoft.AppCenter.Crashes;
using Module.Catalog.Models;
using Module.Core;
using Module.Core.Exceptions;
using Module.Core.Helpers;
using Module.Core.Models;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.SignalR;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Google;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.SignalRHub;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Module.Ordering.Services;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Newtonsoft.Json;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Ordering.ViewModels.Payment
{
    public class PaymentMethodViewModel : ViewModelBase
    {
        /// <summary>
        /// Order built by FetchOrder; it stays null when loading fails, which Initialize and
        /// ConfirmDirectOrderingAsync both check.
        /// </summary>
        private PaymentMethodModel _selectedVM;
        /// <summary>
        /// Set by Initialize before any wallet or confirm step reads its area fields; it is null
        /// until reverse geocoding succeeds.
        /// </summary>
        private GoogleReverseGeocoding _geocoding;
        /// <summary>
        /// Built by ConfirmDirectOrderingAsync and read later by PinActionAsync and PGActionAsync,
        /// so those steps depend on it having run first.
        /// </summary>
        private ConfirmDirectOrderCommand _viewmodel;

        private decimal _jakonepayBalance;
        private bool _jakonepayActivated;
        private decimal _syririaBalance;
        private bool _syririaActivated;
        private decimal _totalAmount;
        private decimal _totalAdminFee;
        private List<WalletViewModel> _wallets;
        private bool _isRefreshing;
        /// <summary>
        /// Decides the ConfirmAsync path: the default value selects direct ordering, and Initialize
        /// replaces it with the loaded order's name.
        /// </summary>
        private string _name = "direct ordering";

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public List<WalletViewModel> Wallets
        {
            get { return _wallets; }
            set
            {
                _wallets = value;
                RaisePropertyChanged(() => Wallets);
            }
        }

        public bool IsDorvenorEnabled
        {
            get { return true; }
        }

        public decimal DorvenorPayBalance
        {
            get { return _jakonepayBalance; }
            set
            {
                _jakonepayBalance = value;
                RaisePropertyChanged(() => DorvenorPayBalance);
            }
        }

        public bool DorvenorPayActivated
        {
            get { return _jakonepayActivated; }
            set
            {
                _jakonepayActivated = value;
                RaisePropertyChanged(() => DorvenorPayActivated);
            }
        }

        public decimal SyririaBalance
        {
            get { return _syririaBalance; }
            set
            {
                _syririaBalance = value;
                RaisePropertyChanged(() => SyririaBalance);
            }
        }

        public bool SyririaActivated
        {
            get { return _syririaActivated; }
            set
            {
                _syririaActivated = value;
                RaisePropertyChanged(() => SyririaActivated);
            }
        }

        private readonly ILocationService _locationService;
        private readonly IOrderingService _orderingService;
        private readonly ISignalRService _signalRService;
        private readonly IWalletService _walletService;
        private readonly IGoogleMapsApiService _googleMapsApiService;

        public PaymentMethodViewModel(ISignalRService signalRService,
                                      IWalletService walletService,
                                      IOrderingService orderingService,
                                      IGoogleMapsApiService googleMapsApiService,
                                      ILocationService locationService,
                                      INavigationService navigationService,
                                      ISettingsService settingsService,
                                      IDialogService dialogService,
                                      IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            _signalRService = signalRService;
            _orderingService = orderingService;
            _googleMapsApiService = googleMapsApiService;
            _locationService = locationService;
            // Removed again in Destroy, so the service stops calling FailedAsync once this view
            // model is torn down.
            _signalRService.ErrorCommand += FailedAsync;
            _totalAmount = 0;
        }

        public decimal TotalAmount
        {
            get { return _totalAmount; }
            set
            {
                _totalAmount = value;
                RaisePropertyChanged(() => TotalAmount);
            }
        }

        public decimal TotalAdminFee
        {
            get { return _totalAdminFee; }
            set
            {
                _totalAdminFee = value;
                RaisePropertyChanged(() => TotalAdminFee);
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

        #region Commands

        /// <summary>
        /// The command parameter is the payment method key from the view, such as "wallet" or
        /// "permatava", and it is passed on to ConfirmAsync.
        /// </summary>
        public ICommand PayCommand => new Command<string>(async (paymentMethod) =>
        {
            await ConfirmAsync(paymentMethod);
        });

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Initialize is started without awaiting, so the page appears while loading continues
            // under IsBusy.
            Initialize(parameters);
        }

        public override void Destroy()
        {
            base.Destroy();
            _signalRService.ErrorCommand -= FailedAsync;
        }

        private async Task FetchWallet(bool isInJakarta)
        {
            try
            {
                // Passes the user id and the geocoded province (AreaLevel1), so _geocoding must
                // already be set.
                var fetchedWallets = await _walletService.GetWalletsById(SettingsService.AuthData.UserId, _geocoding.AreaLevel1, SettingsService.AuthAccessToken);
                Wallets = fetchedWallets.ToList();

                // SingleOrDefault throws when two wallets share a provider; the general catch logs
                // it, and the flags that come after keep their earlier values.
                var syririawallet = fetchedWallets.SingleOrDefault(x => x.Provider == "syriria");
                // With no wallet for this provider it is shown as inactive with a zero balance.
                if (syririawallet == null)
                {
                    SyririaActivated = false;
                    SyririaBalance = 0;
                }
                else
                {
                    SyririaBalance = syririawallet.Balance;
                    // Inside Jakarta this wallet is activated only when the Dorvenor wallet is
                    // turned off. Since IsDorvenorEnabled is always true, it stays off there.
                    SyririaActivated = syririawallet.IsLinked && (!isInJakarta || !IsDorvenorEnabled);
                }

                var jakonewallet = fetchedWallets.SingleOrDefault(x => x.Provider == "bankdki");
                if (jakonewallet == null)
                {
                    DorvenorPayActivated = false;
                    DorvenorPayBalance = 0;
                }
                else
                {
                    DorvenorPayBalance = jakonewallet.Balance;
                    // This wallet is activated whenever it is linked, whatever the province.
                    DorvenorPayActivated = jakonewallet.IsLinked && IsDorvenorEnabled;
                }

            }
            catch (ServiceAuthenticationException)
            {
                // Authentication failures go to CheckAuthentication instead of crash logging.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task Initialize(INavigationParameters parameters)
        {
            IsBusy = true;

            var (latitude, longitude) = await _locationService.GetLastGpsLocation();
            // When GPS use is off in settings, the user is told and sent to the main view by an
            // absolute path, which replaces the navigation stack; nothing else loads.
            if (SettingsService.AllowGpsLocation == false)
            {
                await DialogService.ShowAlertAsync("Allow GPS Access to use", "GPS Access", "OK");
                await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
                return;
            }

            try
            {
                // Coordinates are formatted with the invariant culture so the decimal separator is
                // a dot on any device locale, e.g. -6.2 rather than -6,2.
                _geocoding = await _googleMapsApiService.GetReverseGeocoding(latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), SettingsService.GoogleMapsKey);
            }
            catch (Exception ex)
            {
                // Without geocoding, the wallet lookup and confirmation have no area fields, so
                // loading stops here.
                Crashes.TrackError(ex);
                IsBusy = false;
                return;
            }

            // The order id comes from the "data" parameter; 0 skips all loading and leaves the
            // totals at zero.
            var result = parameters.GetValue<int>("data");
            if (result != 0)
            {
                await FetchOrder(result);
                // FetchOrder only logs its errors, so a failed load leaves SelectedVM null and the
                // screen with zero totals.
                if (SelectedVM == null)
                {
                    IsBusy = false;
                    return;
                }
                // Storing the order name sends later confirmations to schedule pickup unless the
                // name is exactly "direct ordering".
                _name = SelectedVM.Name;
                CalculateTotalAmount();

                // Case-insensitive test on the province: "Jakarta" becomes "jakarta" and matches,
                // while "Banten" does not.
                var isInJakarta = _geocoding.AreaLevel1.ToLowerInvariant().Contains("jakarta");
                await FetchWallet(isInJakarta);
            }
            IsBusy = false;
        }

        private async Task FetchOrder(int orderId)
        {
            try
            {
                // Maps the fetched order into PaymentMethodModel; the order's recipient becomes
                // the seller.
                var result = await _orderingService.GetOrderDetailsByOrderIdAsync(orderId, SettingsService.AuthAccessToken);
                var items = result.OrderItems.Select(x => x.ToDTO(true, false)).ToList();
                SelectedVM = new PaymentMethodModel
                {
                    Name = result.Name,
                    OrderId = result.Id,
                    PayerId = result.PayerId,
                    PayerUsername = result.PayerUsername,
                    SellerId = result.RecipientId,
                    SellerUsername = result.Username,
                    PaymentMethod = result.PaymentMethod,
                    Items = items,
                };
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

        private async Task ConfirmAsync(string paymentMethod)
        {
            // Exact, case-sensitive compare: an order named "Direct Ordering" takes the pickup
            // path.
            if (_name == "direct ordering")
                await ConfirmDirectOrderingAsync(paymentMethod);
            else
                await ConfirmSchedulePickupAsync();
        }

        /// <summary>
        /// When the service reports failure or the request fails, a generic alert is shown; an
        /// authentication failure checks the session instead.
        /// </summary>
        public async Task ConfirmSchedulePickupAsync()
        {
            try
            {
                IsBusy = true;
                // Payer fields come from the signed-in user, and the payment method from the
                // loaded order, not from the button pressed.
                var command = new ProcessSchedulePickupCommand
                {
                    OrderId = SelectedVM.OrderId,
                    Items = SelectedVM.Items.ToList(),
                    PayerId = SettingsService.AuthData.UserId,
                    PayerUsername = SettingsService.AuthData.Name,
                    PaymentMethod = SelectedVM.PaymentMethod
                };
                var result = await _orderingService.ProcessSchedulePickup(command, SettingsService.AuthAccessToken);

                // A true result shows nothing and only clears the busy flag.
                if (result == false)
                {
                    await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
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
                Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Something gone wrong. restart your app and try again. if error persist contact your admin.", "Error", "OK");
            }
        }

        public async Task ConfirmDirectOrderingAsync(string paymentMethod)
        {
            IsBusy = true;
            if (SelectedVM != null)
            {
                // SelectedVM is non-null inside this branch, so orderId is the loaded order's id.
                var orderId = SelectedVM?.OrderId ?? 0;

                // Kept in a field so the PIN callback or the gateway step can send it later; the
                // location fields come from the reverse geocoding done on arrival.
                _viewmodel = new ConfirmDirectOrderCommand
                {
                    OrderId = orderId,
                    PaymentMethod = paymentMethod,
                    AreaLevel1 = _geocoding.AreaLevel1,
                    AreaLevel2 = _geocoding.AreaLevel2,
                    AreaLevel3 = _geocoding.AreaLevel3,
                    AreaLevel4 = _geocoding.AreaLevel4,
                    Latitude = _geocoding.Latitude,
                    Longitude = _geocoding.Longitude
                };

                // Payer details are attached only when the order names a seller.
                if (!string.IsNullOrEmpty(SelectedVM.SellerId))
                {
                    _viewmodel.PayerId = SettingsService.AuthData.UserId;
                    _viewmodel.PayerUsername = SettingsService.AuthData.Name;
                }

                // The method key picks which balance to check against the item total, which
                // excludes the admin fee; e.g. a balance of 12000 against items totalling 12000
                // passes because the test is >=.
                if (_viewmodel.PaymentMethod == "wallet")
                {
                    if (_syririaBalance >= _totalAmount)
                    {
                        // The PIN page gets a callback; when the user submits, PinActionAsync adds
                        // the PIN to the stored command and sends it.
                        var pinViewModel = new PinModel()
                        {
                            Title = "Enter PIN Code",
                            NextCommand = async (pin) => await PinActionAsync(pin)
                        };

                        var navigationParams = new NavigationParameters();
                        navigationParams.Add("data", pinViewModel);

                        await NavigationService.NavigateAsync("PinView", navigationParams);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Saldo anda tidak cukup", "Info", "OK");
                    }

                }
                else if (_viewmodel.PaymentMethod == "bankdkiwallet")
                {
                    // Same flow as the wallet branch, but checked against DorvenorPayBalance.
                    if (_jakonepayBalance >= _totalAmount)
                    {
                        var pinViewModel = new PinModel()
                        {
                            Title = "Enter Dorvenor PIN Code",
                            NextCommand = async (pin) => await PinActionAsync(pin)
                        };

                        var navigationParams = new NavigationParameters();
                        navigationParams.Add("data", pinViewModel);

                        await NavigationService.NavigateAsync("PinView", navigationParams);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Saldo anda tidak cukup", "Info", "OK");
                    }

                }
                else if (_viewmodel.PaymentMethod == "permatava")
                {
                    // Gateway payment needs no PIN; any other method key matches no branch and
                    // only clears IsBusy.
                    await PGActionAsync();
                }

            }
            else
            {
                await DialogService.ShowAlertAsync("Data in Null", "Error Occurred", "OK");
            }
            // Reached after navigation to the PIN or web page completes, so the busy state ends
            // once the next page is shown.
            IsBusy = false;
        }

        private async Task FailedAsync(string message)
        {
            // The hub message is JSON describing the cancelled payment request; its Message is
            // shown before going back.
            var result = JsonConvert.DeserializeObject<PaymentRequestCancelledIntegrationEvent>(message);

            await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
            await NavigationService.GoBackAsync();
        }

        private async Task PGActionAsync()
        {
            try
            {
                // Gateway payments below 10000 are refused with an alert; exactly 10000 is
                // allowed.
                if (TotalAmount < 10000)
                {
                    await DialogService.ShowAlertAsync("Minimum Pembayaran Rp 10.000", "Info", "Ok");
                }
                else
                {
                    if (_viewmodel == null)
                    {
                        await DialogService.ShowAlertAsync("Data in Null", "Error Occurred", "OK");
                    }
                    else
                    {
                        // The gateway request uses the order id as its reference and the item
                        // total, without the admin fee, as its amount.
                        var data = new PGViewModel()
                        {
                            Amount = TotalAmount.ToString(),
                            Currency = "IDR",
                            RefNo = _viewmodel.OrderId.ToString(),
                            UserId = SettingsService.AuthData.UserId,
                            UserEmail = SettingsService.AuthData.Email,
                            UserContact = SettingsService.AuthData.PhoneNumber,
                            UserName = SettingsService.AuthData.Name,
                            ProdDesc = "Pembelian Sampah dengan Transaksi ID " + _viewmodel.OrderId.ToString(),
                            BaseUrl = UriHelper.CombineUri(GlobalSetting.Instance.WalletEndpoint, Core.Config.UrlsConfig.WalletOperations.RequestPG()),
                            PaymentMethod = _viewmodel.PaymentMethod,
                            AreaLevel1 = _geocoding.AreaLevel1,
                            AreaLevel2 = _geocoding.AreaLevel2,
                            AreaLevel3 = _geocoding.AreaLevel3,
                            AreaLevel4 = _geocoding.AreaLevel4,
                            Latitude = _geocoding.Latitude,
                            Longitude = _geocoding.Longitude
                        };
                        var navigationParams = new NavigationParameters();
                        // The request is rendered to HTML, and the WebView page loads it.
                        navigationParams.Add("data", new WebModel { Html = data.ToHTML() });

                        await NavigationService.NavigateAsync("WebView", navigationParams);
                    }
                }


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
        /// Returns true only when the service returns no error object; a missing command, an error
        /// object or a caught exception returns false, so the PIN page stays open.
        /// </summary>
        private async Task<bool> PinActionAsync(string pin)
        {

            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Data in Null", "Error Occurred", "OK");
                    return false;
                }

                // Overwrites any earlier PIN, so a retry from the PIN page resends the same
                // command with the new PIN.
                _viewmodel.Pin = pin;

                var result = await _orderingService.ConfirmDirectOrder(_viewmodel, SettingsService.AuthAccessToken);

                // A non-null result carries an error message from the service.
                if (result != null)
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error Occurred", "OK");
                    return false;
                }
                return true;
            }
            catch (ServiceAuthenticationException)
            {
                // After the session check, control falls through to return false.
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
        /// Sums the items: two items of 5000 and 7000 with fees 500 and 700 give TotalAmount 12000
        /// and TotalAdminFee 1200; no items give zero for both.
        /// </summary>
        private void CalculateTotalAmount()
        {
            decimal totalAmount;
            decimal totalFee;

            totalAmount = 0;
            totalFee = 0;

            SelectedVM.Items.ForEach(x =>
            {
                totalAmount += x.TotalAmount;
                totalFee += x.TotalFee;
            });

            // Assigning through the properties raises change notifications for the bound totals.
            TotalAmount = totalAmount;
            TotalAdminFee = totalFee;
        }
    }
}
