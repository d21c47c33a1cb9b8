/*
 * Adds the electricity specifics to BillerViewModelBase. CheckCommand checks the customer number
 * and calls GetBill, which uses _isPrepaid to pick the token-option lookup or the shared postpaid
 * lookup. A tapped prepaid option builds its request and opens the PIN page, and the PIN callback
 * hands ProcessPrepaidBill to the processing screen. Postpaid goes through the base
 * PostpaidPaymentCommand, which calls PreparePostpaidPayment and then PostpaidPinAction. The two
 * request fields hold the pending request between the tap and the PIN, and _prepaidResponse
 * carries the purchase from the payment call to the receipt navigation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Prism.Navigation;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Electricity bills by customer number. Prepaid: the lookup lists token options, and a tapped
    /// option is bought behind a PIN; its receipt is shown on BillerPrepaidElectricityPaidView.
    /// Postpaid: the lookup gives the bill, which is paid behind a PIN and the processing, success
    /// and failure screens.
    /// </summary>
    public class BillerElectricityViewModel : BillerViewModelBase
    {
        /// <summary>
        /// Decides which lookup GetBill runs; it is read directly, so it must be set before
        /// CheckCommand fires.
        /// </summary>
        bool _isPrepaid;
        IEnumerable<BillerItemViewModel> _prepaidOptions;
        /// <summary>
        /// Built when an option is tapped and read when the PIN arrives; while it is null,
        /// ProcessBehindPin shows an alert and returns false.
        /// </summary>
        RequestPrepaidElectricityPaymentCommand _prepaidViewmodel;
        RequestPostpaidElectricityPaymentCommand _postpaidViewmodel;
        /// <summary>
        /// Set only after a payment call that returned no error; the receipt navigation reads its
        /// TransactionId.
        /// </summary>
        PLNPrepaidResponseViewModel _prepaidResponse;

        public bool IsPrepaid
        {
            set
            {
                _isPrepaid = value;
                RaisePropertyChanged(() => IsPrepaid);
            }
            get
            {
                return _isPrepaid;
            }
        }

        public IEnumerable<BillerItemViewModel> PrepaidOptions
        {
            set
            {
                _prepaidOptions = value;
                RaisePropertyChanged(() => PrepaidOptions);
            }
            get
            {
                return _prepaidOptions;
            }
        }

        public BillerElectricityViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(billerService, navigationService, settingsService, dialogService, userService)
        {
            // Starts on prepaid tokens.
            _isPrepaid = true;
        }

        /// <summary>
        /// "prepaid" or "postpaid"; a switch drops the earlier lookup.
        /// </summary>
        public ICommand SelectBillTypeCommand => new Command<string>((type) =>
        {
            // Any other string, null included, selects postpaid; for example "postpaid" sets
            // IsPrepaid to false.
            IsPrepaid = type == "prepaid";
            // Both results are cleared so a lookup made under the other type cannot be tapped or
            // paid; PostpaidPayment does nothing while PostpaidModel is null.
            PrepaidOptions = null;
            PostpaidModel = null;
        });

        public ICommand SelectBillOptionCommand => new Command<BillerItemViewModel>(async (item) =>
        {
            await PrepaidPayment(item);
        });

        protected override async Task GetBill(string customerNo)
        {
            if (_isPrepaid)
            {
                await GetPrepaid(customerNo);
            }
            else
            {
                // The call is wrapped in a lambda so GetPostpaid can catch its errors and set
                // PostpaidModel.
                await GetPostpaid(() => _billerService.GetPostpaidElectricityBill(customerNo, _vendor, SettingsService.AuthAccessToken));
            }
        }

        async Task PrepaidPayment(BillerItemViewModel item)
        {
            // The number is read from CustomerNo when the option is tapped, not when the options
            // were looked up.
            _prepaidViewmodel = new RequestPrepaidElectricityPaymentCommand
            {
                Product = item.ItemCode,
                Vendor = _vendor,
                UserId = SettingsService.AuthData.UserId,
                CustomerNo = _customerNo.Value
            };

            // The PIN page calls PrepaidPinAction with the entered PIN.
            await OpenPin(PrepaidPinAction);
        }

        protected override void PreparePostpaidPayment()
        {
            // Copies the looked-up bill's fields unchanged; the base calls this only when
            // PostpaidModel is set.
            _postpaidViewmodel = new RequestPostpaidElectricityPaymentCommand
            {
                Vendor = _vendor,
                UserId = SettingsService.AuthData.UserId,
                CustomerNo = _customerNo.Value,
                CustomerName = _postpaidModel.CustomerName,
                CustomerRefNo = _postpaidModel.CustomerRefNo,
                AdminFee = _postpaidModel.AdminFee,
                BillAmount = _postpaidModel.BillAmount,
                BillPeriode = _postpaidModel.BillPeriode,
                TotalInvoice = _postpaidModel.TotalInvoice
            };
        }

        private async Task<bool> PrepaidPinAction(string pin)
        {
            // The receipt screen looks the purchase up again by its transaction id.
            return await ProcessBehindPin(_prepaidViewmodel, () => _prepaidViewmodel.Key = pin, ProcessPrepaidBill, async () =>
            {
                // The null-conditional sends a null id if no purchase was stored.
                await NavigationService.NavigateAsync("BillerPrepaidElectricityPaidView", new NavigationParameters
                {
                    {
                        "data",
                        _prepaidResponse?.TransactionId
                    }
                });
            });
        }

        protected override async Task<bool> PostpaidPinAction(string pin)
        {
            // Same chain as prepaid, but success goes to the shared success screen.
            return await ProcessBehindPin(_postpaidViewmodel, () => _postpaidViewmodel.Key = pin, ProcessPostpaidBill, ShowBillPaid);
        }

        private async Task<bool> ProcessPrepaidBill()
        {
            // Pay counts a null error as success, so the purchase is stored only on that path,
            // before Pay returns true.
            return await Pay(async () =>
            {
                // Item1 is the service error and Item2 the purchase.
                var result = await _billerService
                   .PayPrepaidElectricityBill(_prepaidViewmodel, SettingsService.AuthAccessToken);

                if (result.Item1 is null)
                {
                    _prepaidResponse = result.Item2;
                }

                return result.Item1;
            });
        }

        private async Task<bool> ProcessPostpaidBill()
        {
            // The service returns its error object, or null on success, and Pay shows that error.
            return await Pay(() => _billerService.PayPostpaidElectricityBill(_postpaidViewmodel, SettingsService.AuthAccessToken));
        }

        async Task GetPrepaid(string customerNo)
        {
            try
            {
                // Item1 is the token options and Item2 the server's rejection of the number.
                var result = await _billerService.GetPrepaidElectricity(customerNo, _vendor, SettingsService.AuthAccessToken);

                // The rejection is checked first, and the old list is cleared so options for an
                // earlier number cannot be tapped.
                if (result.Item2 != null)
                {
                    await DialogService.ShowAlertAsync(result.Item2.Message, "Info", "OK");
                    PrepaidOptions = null;
                    return;
                }

                PrepaidOptions = result.Item1;
            }
            catch (ServiceAuthenticationException)
            {
                // PrepaidOptions is left as it was before this lookup.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                // Other failures go to App Center with no alert, and the earlier options stay on
                // screen.
                Crashes.TrackError(ex);
            }
        }
    }
}
