using System;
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
    /// Looks up a water bill of the company picked on BillerPDAMListView (passed as "data") by
    /// customer number, then pays it behind a PIN and the processing, success and failure screens.
    /// </summary>
    public class BillerPDAMViewModel : ViewModelBase
    {
        bool _isValid;
        string _vendor;
        ValidatableObject<string> _customerNo;
        PostpaidViewModel _postpaidModel;
        BillerCompanyViewModel _company;
        RequestPostpaidPDAMPaymentCommand _viewmodel;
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

        public BillerCompanyViewModel Company
        {
            set
            {
                _company = value;
                RaisePropertyChanged(() => Company);
            }
            get
            {
                return _company;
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

        public BillerPDAMViewModel(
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

        public ICommand ValidateCustomerNoCommand => new Command(() =>
        {
            ValidateCustomerNo();
        });

        public ICommand PostpaidPaymentCommand => new Command(async () =>
        {
            await PostpaidPayment();
        });

        public ICommand CheckCommand => new Command(async () =>
        {
            await CheckServer();
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Vendor = "e2pay";

            // Only set when arriving from the company list; a return from the PIN or result
            // screens keeps the company.
            var data = parameters.GetValue<BillerCompanyViewModel>("data");
            if (data != null)
            {
                Company = data;
            }
        }

        async Task CheckServer()
        {
            IsBusy = true;
            IsValid = ValidateCustomerNo();

            if (IsValid)
            {
                await GetPostpaid(CustomerNo.Value);
            }

            IsBusy = false;
        }

        async Task PostpaidPayment()
        {
            // Nothing happens without a looked-up bill.
            if (_postpaidModel != null)
            {
                _viewmodel = new RequestPostpaidPDAMPaymentCommand
                {
                    Product = _company.CompanyCode,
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
                        new PinModel { Title = "Enter PIN Code", NextCommand = async (pin) => await PinAction(pin) }
                    }
                });
            }
        }

        private async Task<bool> PinAction(string pin)
        {
            if (_viewmodel == null)
            {
                await DialogService.ShowAlertAsync($"Data in Null", "Error Occurred", "OK");
                return false;
            }

            _viewmodel.Key = pin;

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

        private async Task<bool> ProcessPostpaidBill()
        {
            try
            {
                var result = await _billerService
                   .PayPostpaidPDAMBill(_viewmodel, SettingsService.AuthAccessToken);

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

        async Task GetPostpaid(string customerNo)
        {
            try
            {
                var result = await _billerService.GetPostpaidPDAMBill(customerNo, _company.CompanyCode, _vendor, SettingsService.AuthAccessToken);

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
