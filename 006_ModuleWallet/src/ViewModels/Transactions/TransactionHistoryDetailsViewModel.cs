/*
 * Loads one wallet transaction by id and exposes it together with two flags that decide which
 * follow-up link the page offers. OnNavigatedTo starts Initialize without awaiting it, so the
 * properties fill in and notify once the service call returns. Initialize sets at most one of
 * IsWasteOrders and IsPrepaidElectricityBills, and only for transactions whose type name is
 * "transaction". The two commands then navigate from the loaded Transaction. One opens order
 * details by parsing an order id out of the detail string, and the other opens the prepaid
 * electricity view by transaction id.
 */
using Microsoft.AppCenter.Crashes;
using Module.Core.Exceptions;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Wallet.Extensions;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Transactions
{
    public class TransactionHistoryDetailsViewModel : ViewModelBase
    {
        private TransactionDetail _transactionDetail;
        private bool _isWasteOrders;
        private bool _isPrepaidElectricityBills;
        private IWalletService _walletService;

        public TransactionDetail TransactionDetail
        {
            get => _transactionDetail;
            set
            {
                _transactionDetail = value;
                RaisePropertyChanged(() => TransactionDetail);
            }
        }
        public bool IsWasteOrders
        {
            get => _isWasteOrders;
            set
            {
                _isWasteOrders = value;
                RaisePropertyChanged(() => IsWasteOrders);
            }
        }
        public bool IsPrepaidElectricityBills
        {
            get => _isPrepaidElectricityBills;
            set
            {
                _isPrepaidElectricityBills = value;
                RaisePropertyChanged(() => IsPrepaidElectricityBills);
            }
        }

        public TransactionHistoryDetailsViewModel(
           IWalletService walletService,
           INavigationService navigationService,
           ISettingsService settingsService,
           IDialogService dialogService,
           IUserService userService)
           : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
        }

        private Transaction _transaction;
        public Transaction Transaction
        {
            get => _transaction;
            set
            {
                _transaction = value;
                RaisePropertyChanged(() => Transaction);
            }
        }


        public ICommand ViewElectricityBillDetailsCommand => new Command(async () => await ViewElectricityBillDetailsAsync());
        public ICommand ViewOrderDetailsCommand => new Command(async () => await ViewOrderDetailsAsync());

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Not awaited, so navigation completes before loading does. Initialize catches its own
            // exceptions.
            Initialize(parameters);
        }

        public async Task Initialize(INavigationParameters parameters)
        {
            try
            {
                string id = parameters.GetValue<string>("data");
                if (!string.IsNullOrEmpty(id))
                {
                    // Flags and detail are reset before the await, so a visit with a new id does
                    // not show the previous transaction's links while the new one loads.
                    TransactionDetail = new TransactionDetail();
                    IsWasteOrders = false;
                    IsPrepaidElectricityBills = false;

                    Transaction = await _walletService.GetTransactionDetailsById(id, SettingsService.AuthAccessToken);

                    // The return value of ToViewModel is not used, so the explicit
                    // RaisePropertyChanged afterwards makes bindings re-read TransactionDetail.
                    TransactionDetail.ToViewModel(Transaction.TransactionDetail);
                    RaisePropertyChanged(() => TransactionDetail);

                    if (Transaction.TransactionType.Name == "transaction")
                    {
                        // The vendor match is exact, case-sensitive equality, and an order link
                        // also needs a non-empty OrderId. In the next condition, && binds tighter
                        // than ||, so it reads: contains "Prepaid PLN", or contains both
                        // "BillerType=prepaid" and "BillerName=pln". "BillerType=prepaid" alone
                        // does not match.
                        if (Transaction.Vendor.Name == "Syriria" && !string.IsNullOrEmpty(TransactionDetail.OrderId))
                        {
                            IsWasteOrders = true;
                            IsPrepaidElectricityBills = false;
                        }
                        else if (Transaction.TransactionDetail.Contains("Prepaid PLN") || Transaction.TransactionDetail.Contains("BillerType=prepaid") && Transaction.TransactionDetail.Contains("BillerName=pln"))
                        {
                            IsWasteOrders = false;
                            IsPrepaidElectricityBills = true;
                        }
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
        /// Accepts two shapes of Transaction.TransactionDetail: a bare integer, or '|'-separated
        /// segments of which exactly one contains "OrderId=". Example: "Vendor=X|OrderId=42" yields
        /// the segment "OrderId=42", then "42", then 42. No such segment, several of them, or a
        /// non-integer value leads to no navigation at all.
        /// </summary>
        private async Task ViewOrderDetailsAsync()
        {
            var orderId1 = Transaction.TransactionDetail;
            if (int.TryParse(orderId1, out int result1))
            {
                var parameters = new NavigationParameters();
                parameters.Add("data", result1);
                await NavigationService.NavigateAsync("OrderDetailsView", parameters);
            }
            else
            {
                List<string> rresult = orderId1.Split('|').Where(x => x.Contains("OrderId=")).ToList();
                if (rresult.Count() == 1)
                {
                    // Last() takes the text after the final '=', so only what follows the last
                    // equals sign is parsed.
                    var orderId2 = rresult.First().Split('=').Last();
                    if (int.TryParse(orderId2, out int result2))
                    {
                        var parameters = new NavigationParameters();
                        parameters.Add("data", result2);
                        await NavigationService.NavigateAsync("OrderDetailsView", parameters);
                    }
                }
            }
        }
        private async Task ViewElectricityBillDetailsAsync()
        {
            var parameters = new NavigationParameters();
            // Passes the transaction's own id, not the detail string used for orders.
            parameters.Add("data", Transaction.TransactionId);
            await NavigationService.NavigateAsync("BillerPrepaidElectricityPaidView", parameters);
        }
    }
}
