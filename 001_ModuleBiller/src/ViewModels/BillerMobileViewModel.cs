using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Extensions;
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Mobile bills for a phone number, typed in or picked on ContactView. The mode comes as
    /// "data" from the biller menu. "credit" and "internet": the lookup lists the operator's
    /// options, and a tapped option is bought behind a PIN. "postpaid": a product from the
    /// operators' list is tapped, the lookup gives the bill, which is paid behind a PIN and the
    /// processing, success and failure screens.
    /// </summary>
    public class BillerMobileViewModel : BillerViewModelBase
    {
        string _mode;
        IEnumerable<BillerItemViewModel> _options;
        BillerItemViewModel _selectedOption;
        BillerCompanyViewModel _company;
        BillerListViewModel _billerList;
        RequestPrepaidMobilePaymentCommand _prepaidViewmodel;
        RequestPostpaidMobilePaymentCommand _postpaidViewmodel;

        /// <summary>
        /// Prepaid: the operator's options for the number. Postpaid: every operator's products.
        /// </summary>
        public IEnumerable<BillerItemViewModel> Options
        {
            set
            {
                _options = value;
                RaisePropertyChanged(() => Options);
            }
            get
            {
                return _options;
            }
        }

        public BillerItemViewModel SelectedOption
        {
            set
            {
                _selectedOption = value;
                RaisePropertyChanged(() => SelectedOption);
            }
            get
            {
                return _selectedOption;
            }
        }

        public BillerMobileViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(billerService, navigationService, settingsService, dialogService, userService)
        {
        }

        public ICommand PhoneSelectedCommand => new Command<string>((phone) =>
        {
            // Contact numbers come formatted ("+62 812-3456-7890"); the biller takes the local
            // digits.
            CustomerNo.Value = new string(phone.Where(c => char.IsDigit(c) || c == '+').ToArray()).BackToIdPhoneExtensions();
            ValidateCustomerNo();
        });

        public ICommand OpenContactCommand => new Command(async () =>
        {
            await NavigationService.NavigateAsync("ContactView");
        });

        public ICommand SelectBillOptionCommand => new Command<BillerItemViewModel>(async (item) =>
        {
            await SelectBillOption(item);
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only set when arriving from the biller menu; a return from the contact, PIN or
            // result screens keeps the mode and what was looked up.
            var data = parameters.GetValue<string>("data");
            if (!string.IsNullOrEmpty(data))
            {
                _mode = data;
                Title = _mode == "postpaid" ? "Pascabayar" : _mode == "internet" ? "Internet" : "Pulsa";

                if (_mode == "postpaid")
                {
                    // Not awaited, so the page shows while the products load.
                    GetPostpaidList();
                }
            }
        }

        protected override async Task GetBill(string customerNo)
        {
            if (_mode == "postpaid")
            {
                // The bill is looked up for the tapped product.
                if (_selectedOption == null)
                {
                    await DialogService.ShowAlertAsync("Pilih produk terlebih dahulu.", "Info", "OK");
                }
                else
                {
                    await GetPostpaid(() => _billerService.GetPostpaidMobileBill(customerNo, _company.CompanyCode, _selectedOption.ItemCode, _vendor, SettingsService.AuthAccessToken));
                }
            }
            else
            {
                await GetPrepaid(customerNo);
            }
        }

        async Task SelectBillOption(BillerItemViewModel item)
        {
            SelectedOption = item;

            if (_mode == "postpaid")
            {
                // A new product drops the bill of the earlier one.
                _company = _billerList.Companies.First(x => x.Items.Contains(item));
                PostpaidModel = null;
                return;
            }

            _prepaidViewmodel = new RequestPrepaidMobilePaymentCommand
            {
                Company = _company.CompanyCode,
                Product = item.ItemCode,
                Vendor = _vendor,
                UserId = SettingsService.AuthData.UserId,
                CustomerNo = _customerNo.Value
            };

            await OpenPin(PrepaidPinAction);
        }

        protected override void PreparePostpaidPayment()
        {
            _postpaidViewmodel = new RequestPostpaidMobilePaymentCommand
            {
                Company = _company.CompanyCode,
                Product = _selectedOption.ItemCode,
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
            // A prepaid top-up is only requested here; the operator credits it afterwards.
            return await ProcessBehindPin(_prepaidViewmodel, () => _prepaidViewmodel.Key = pin, ProcessPrepaidBill, async () =>
            {
                await NavigationService.NavigateAsync("PrepaidTopupRequestedView");
            });
        }

        protected override async Task<bool> PostpaidPinAction(string pin)
        {
            return await ProcessBehindPin(_postpaidViewmodel, () => _postpaidViewmodel.Key = pin, ProcessPostpaidBill, ShowBillPaid);
        }

        private async Task<bool> ProcessPrepaidBill()
        {
            return await Pay(() => _billerService.PayPrepaidMobileBill(_prepaidViewmodel, SettingsService.AuthAccessToken));
        }

        private async Task<bool> ProcessPostpaidBill()
        {
            return await Pay(() => _billerService.PayPostpaidMobileBill(_postpaidViewmodel, SettingsService.AuthAccessToken));
        }

        async Task GetPostpaidList()
        {
            try
            {
                IsBusy = true;
                _billerList = await _billerService.GetPostpaidMobileList(_vendor, SettingsService.AuthAccessToken);
                Options = _billerList.Companies.SelectMany(x => x.Items).ToList();
                IsBusy = false;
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

        async Task GetPrepaid(string customerNo)
        {
            try
            {
                // The operator and its options follow from the number.
                var result = _mode == "internet"
                    ? await _billerService.GetPrepaidInternetByProduct(customerNo, _vendor, SettingsService.AuthAccessToken)
                    : await _billerService.GetPrepaidBillerByProduct(customerNo, _vendor, SettingsService.AuthAccessToken);

                _company = result;
                Options = result.Items;
            }
            catch (BadRequestException ex)
            {
                // An unknown operator for the number comes back as a rejected request.
                await DialogService.ShowAlertAsync(JsonConvert.DeserializeObject<ValidationViewModel>(ex.Message).Message, "Info", "OK");
                Options = null;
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
    }
}
