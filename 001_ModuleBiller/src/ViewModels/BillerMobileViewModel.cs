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
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Core.Validations;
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
    public class BillerMobileViewModel : ViewModelBase
    {
        bool _isValid;
        string _mode;
        string _vendor;
        ValidatableObject<string> _customerNo;
        IEnumerable<BillerItemViewModel> _options;
        BillerItemViewModel _selectedOption;
        BillerCompanyViewModel _company;
        BillerListViewModel _billerList;
        PostpaidViewModel _postpaidModel;
        RequestPrepaidMobilePaymentCommand _prepaidViewmodel;
        RequestPostpaidMobilePaymentCommand _postpaidViewmodel;
        readonly IBillerService _billerService;

        public string Vendor
        {
            set
            {
                _vendor = value;
                RaisePropertyChanged(() => Vendor);
            }
            get
            {
                return _vendor;
            }
        }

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

        public PostpaidViewModel PostpaidModel
        {
            set
            {
                _postpaidModel = value;
                RaisePropertyChanged(() => PostpaidModel);
            }
            get
            {
                return _postpaidModel;
            }
        }

        public ValidatableObject<string> CustomerNo
        {
            get
            {
                return _customerNo;
            }
            set
            {
                _customerNo = value;
                RaisePropertyChanged(() => CustomerNo);
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        public BillerMobileViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _billerService = billerService;
            _customerNo = new ValidatableObject<string>();
            AddValidations();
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

        public ICommand ValidateCustomerNoCommand => new Command(() =>
        {
            ValidateCustomerNo();
        });

        public ICommand CheckCommand => new Command(async () =>
        {
            await CheckServer();
        });

        public ICommand SelectBillOptionCommand => new Command<BillerItemViewModel>(async (item) =>
        {
            await SelectBillOption(item);
        });

        public ICommand PostpaidPaymentCommand => new Command(async () =>
        {
            await PostpaidPayment();
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Vendor = "e2pay";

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

        async Task CheckServer()
        {
            IsBusy = true;
            IsValid = ValidateCustomerNo();

            if (IsValid)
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
                        await GetPostpaid(CustomerNo.Value);
                    }
                }
                else
                {
                    await GetPrepaid(CustomerNo.Value);
                }
            }

            IsBusy = false;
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

            await NavigationService.NavigateAsync("PinView", new NavigationParameters
            {
                {
                    "data",
                    new PinModel { Title = "Enter PIN Code", NextCommand = async (pin) => await PrepaidPinAction(pin) }
                }
            });
        }

        async Task PostpaidPayment()
        {
            // Nothing happens without a looked-up bill.
            if (_postpaidModel != null)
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

                await NavigationService.NavigateAsync("PinView", new NavigationParameters
                {
                    {
                        "data",
                        new PinModel { Title = "Enter PIN Code", NextCommand = async (pin) => await PostpaidPinAction(pin) }
                    }
                });
            }
        }

        private async Task<bool> PrepaidPinAction(string pin)
        {
            if (_prepaidViewmodel == null)
            {
                await DialogService.ShowAlertAsync($"Data in Null", "Error Occurred", "OK");
                return false;
            }

            _prepaidViewmodel.Key = pin;

            // A prepaid top-up is only requested here; the operator credits it afterwards.
            var model = new ProcessingBillModel
            {
                ProcessCommand = async () =>
                {
                    return await ProcessPrepaidBill();
                },

                SuccessCommand = async () =>
                {
                    await NavigationService.NavigateAsync("PrepaidTopupRequestedView");
                },

                FailedCommand = async () =>
                {
                    await NavigationService.NavigateAsync("BillPaymentFailedView");
                },
            };

            await NavigationService.NavigateAsync("ProcessingBillView", new NavigationParameters
            {
                {
                    "data",
                    model
                }
            });

            return true;
        }

        private async Task<bool> PostpaidPinAction(string pin)
        {
            if (_postpaidViewmodel == null)
            {
                await DialogService.ShowAlertAsync($"Data in Null", "Error Occurred", "OK");
                return false;
            }

            _postpaidViewmodel.Key = pin;

            var model = new ProcessingBillModel
            {
                ProcessCommand = async () =>
                {
                    return await ProcessPostpaidBill();
                },

                SuccessCommand = async () =>
                {
                    await NavigationService.NavigateAsync("BillPaymentSuccessView");
                },

                FailedCommand = async () =>
                {
                    await NavigationService.NavigateAsync("BillPaymentFailedView");
                },
            };

            await NavigationService.NavigateAsync("ProcessingBillView", new NavigationParameters
            {
                {
                    "data",
                    model
                }
            });

            return true;
        }

        private async Task<bool> ProcessPrepaidBill()
        {
            try
            {
                var result = await _billerService
                   .PayPrepaidMobileBill(_prepaidViewmodel, SettingsService.AuthAccessToken);

                if (result is null)
                {
                    return true;
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error", "Ok");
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

            return false;
        }

        private async Task<bool> ProcessPostpaidBill()
        {
            try
            {
                var result = await _billerService
                   .PayPostpaidMobileBill(_postpaidViewmodel, SettingsService.AuthAccessToken);

                if (result is null)
                {
                    return true;
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error", "Ok");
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

            return false;
        }

        bool ValidateCustomerNo()
        {
            return _customerNo.Validate(null);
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

        async Task GetPostpaid(string customerNo)
        {
            try
            {
                var result = await _billerService.GetPostpaidMobileBill(customerNo, _company.CompanyCode, _selectedOption.ItemCode, _vendor, SettingsService.AuthAccessToken);

                // A non-empty ErrorMessage means no bill, so there is nothing to pay.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, "Info", "OK");
                    PostpaidModel = null;
                    return;
                }

                PostpaidModel = result;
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

        void AddValidations()
        {
            _customerNo.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "No Customer is required."
            });
        }
    }
}
