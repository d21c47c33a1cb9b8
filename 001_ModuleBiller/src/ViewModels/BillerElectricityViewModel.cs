using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Core.Validations;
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
    public class BillerElectricityViewModel : ViewModelBase
    {
        bool _isValid;
        bool _isPrepaid;
        string _vendor;
        ValidatableObject<string> _customerNo;
        IEnumerable<BillerItemViewModel> _prepaidOptions;
        PostpaidViewModel _postpaidModel;
        RequestPrepaidElectricityPaymentCommand _prepaidViewmodel;
        RequestPostpaidElectricityPaymentCommand _postpaidViewmodel;
        PLNPrepaidResponseViewModel _prepaidResponse;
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

        public BillerElectricityViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _billerService = billerService;
            _customerNo = new ValidatableObject<string>();
            // Starts on prepaid tokens.
            _isPrepaid = true;
            AddValidations();
        }

        public ICommand ValidateCustomerNoCommand => new Command(() =>
        {
            ValidateCustomerNo();
        });

        /// <summary>
        /// "prepaid" or "postpaid"; a switch drops the earlier lookup.
        /// </summary>
        public ICommand SelectBillTypeCommand => new Command<string>((type) =>
        {
            IsPrepaid = type == "prepaid";
            PrepaidOptions = null;
            PostpaidModel = null;
        });

        public ICommand CheckCommand => new Command(async () =>
        {
            await CheckServer();
        });

        public ICommand SelectBillOptionCommand => new Command<BillerItemViewModel>(async (item) =>
        {
            await PrepaidPayment(item);
        });

        public ICommand PostpaidPaymentCommand => new Command(async () =>
        {
            await PostpaidPayment();
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Vendor = "e2pay";
        }

        async Task CheckServer()
        {
            IsBusy = true;
            IsValid = ValidateCustomerNo();

            if (IsValid)
            {
                if (_isPrepaid)
                {
                    await GetPrepaid(CustomerNo.Value);
                }
                else
                {
                    await GetPostpaid(CustomerNo.Value);
                }
            }

            IsBusy = false;
        }

        async Task PrepaidPayment(BillerItemViewModel item)
        {
            _prepaidViewmodel = new RequestPrepaidElectricityPaymentCommand
            {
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

            // The receipt screen looks the purchase up again by its transaction id.
            var model = new ProcessingBillModel
            {
                ProcessCommand = async () =>
                {
                    return await ProcessPrepaidBill();
                },

                SuccessCommand = async () =>
                {
                    await NavigationService.NavigateAsync("BillerPrepaidElectricityPaidView", new NavigationParameters
                    {
                        {
                            "data",
                            _prepaidResponse?.TransactionId
                        }
                    });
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
                // Item1 is the service error and Item2 the purchase.
                var result = await _billerService
                   .PayPrepaidElectricityBill(_prepaidViewmodel, SettingsService.AuthAccessToken);

                if (result.Item1 is null)
                {
                    _prepaidResponse = result.Item2;
                    return true;
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.Item1.Message, "Error", "Ok");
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
                   .PayPostpaidElectricityBill(_postpaidViewmodel, SettingsService.AuthAccessToken);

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

        async Task GetPrepaid(string customerNo)
        {
            try
            {
                // Item1 is the token options and Item2 the server's rejection of the number.
                var result = await _billerService.GetPrepaidElectricity(customerNo, _vendor, SettingsService.AuthAccessToken);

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
                var result = await _billerService.GetPostpaidElectricityBill(customerNo, _vendor, SettingsService.AuthAccessToken);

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
