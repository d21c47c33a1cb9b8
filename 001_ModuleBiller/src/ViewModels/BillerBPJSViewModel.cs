/*
 * Drives a postpaid bill page in three steps that share state. CheckCommand validates the customer
 * number and asks the biller service for the bill, keeping it in PostpaidModel.
 * PostpaidPaymentCommand copies that bill into a payment request held in _viewmodel and opens the
 * PIN page. The PIN page then calls PinAction, which adds the PIN and moves to the processing page
 * with callbacks that pay the bill and show success or failure. Payment does nothing until a check
 * has produced a bill, and a new check clears the previous one first.
 */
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
    public class BillerBPJSViewModel : ViewModelBase
    {
        bool _isValid;
        string _vendor;
        ValidatableObject<string> _customerNo;
        /// <summary>
        /// Month count sent with the bill lookup, as a string. It starts at "01" and is replaced by
        /// SelectBillAmountCommand.
        /// </summary>
        string _monthAmount;
        PostpaidViewModel _postpaidModel;
        /// <summary>
        /// Payment request being built. PostpaidPayment creates it, PinAction adds the PIN, and
        /// ProcessPostpaidBill sends it.
        /// </summary>
        RequestPostpaidBPJSPaymentCommand _viewmodel;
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

        public PostpaidViewModel PostpaidModel
        {
            set
            {
                _postpaidModel = value;
                RaisePropertyChanged<PostpaidViewModel>(() => PostpaidModel);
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

        public string MonthAmount
        {
            get
            {
                return _monthAmount;
            }
            set
            {
                _monthAmount = value;
                RaisePropertyChanged(() => MonthAmount);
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

        public BillerBPJSViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _billerService = billerService;
            // Created here so that AddValidations can attach its rules before any binding or
            // command reads the value.
            _customerNo = new ValidatableObject<string>();
            _monthAmount = "01";
            AddValidations();
        }

        /// <summary>
        /// Each of these expression-bodied properties returns a new Command instance every time it
        /// is read.
        /// </summary>
        public ICommand ValidateCustomerNoCommand => new Command(() =>
        {
            ValidateCustomerNo();
        });

        public ICommand SelectBillAmountCommand => new Command<string>((amount) =>
        {
            MonthAmount = amount;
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

            // Vendor is reset to the same fixed value on every arrival at the page. That value
            // goes to both the bill lookup and the payment request.
            Vendor = "e2pay";
        }

        async Task CheckServer()
        {
            IsBusy = true;
            // A new check drops the earlier bill, so a failed one leaves nothing to pay.
            PostpaidModel = null;
            // Validate already assigns IsValid itself, and GetPostpaid runs only when the customer
            // number passes every rule.
            IsValid = await Validate();

            if (IsValid)
            {
                await GetPostpaid(CustomerNo.Value, MonthAmount);
            }

            // GetPostpaid catches its own exceptions, so the busy flag is cleared after a failed
            // lookup as well.
            IsBusy = false;
        }

        async Task PostpaidPayment()
        {
            // If no check has succeeded, PostpaidModel is null and the command silently does
            // nothing.
            if(_postpaidModel != null)
            {
                // The customer number is read from the entry field as it is at payment time. Every
                // other value comes from the bill returned by the last check.
                _viewmodel = new RequestPostpaidBPJSPaymentCommand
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

                // The PIN page receives PinAction as its NextCommand, which is how the entered PIN
                // comes back into this view model.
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
            // Guards against the PIN callback running before PostpaidPayment has built a request.
            if (_viewmodel == null)
            {
                await DialogService.ShowAlertAsync($"Data in Null", "Error Occurred", "OK");
                return false;
            }
         
            // The PIN is stored as Key on the same request object, so it is sent together with the
            // payment.
            _viewmodel.Key = pin;

            // ProcessCommand returns the result of ProcessPostpaidBill. The success and failed
            // callbacks only navigate; which one runs is left to the page that receives this
            // model.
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

            // Returns true as soon as navigation to the processing page is started, before the
            // payment itself has run.
            return true;
        }

        /// <summary>
        /// Returns true only when the service returns null. A non-null result has its Message shown
        /// as an error. An authentication failure leads to CheckAuthentication, and any other
        /// exception is recorded with App Center Crashes. Every path other than a null result
        /// returns false.
        /// </summary>
        private async Task<bool> ProcessPostpaidBill()
        {
            try
            {
                var result = await _billerService
                   .PayPostpaidBPJSBill(_viewmodel, SettingsService.AuthAccessToken);

                if (result is null)
                {
                    return true;
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.Message, "Error", "Ok");
                }
            }
            catch (ServiceAuthenticationException e)
            {
                _ = e;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Marked async but has no await, so it completes synchronously with the result of the
        /// customer-number rules.
        /// </summary>
        async Task<bool> Validate()
        {
            var valid = ValidateCustomerNo();
            IsValid = valid;
            return IsValid;
        }

        bool ValidateCustomerNo()
        {
            // The argument string is handed to the rules attached in AddValidations.
            return _customerNo.Validate("16|16");
        }

        async Task GetPostpaid(string customerNo, string amountBill)
        {
           try
            {
                var result = await _billerService.GetPostpaidBPJSBill(customerNo, amountBill, _vendor, SettingsService.AuthAccessToken);

                // A non-empty ErrorMessage means no payable bill. The message is shown and
                // PostpaidModel is cleared, which keeps payment blocked.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, "Info", "OK");
                    PostpaidModel = null;
                    return;
                }

                PostpaidModel = result;
            }
            catch (ServiceAuthenticationException e)
            {
                _ = e;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

            }
        }

        /// <summary>
        /// Two rules are attached in this order: a required-value check, then
        /// LengthFromToDigitRule, each with its own message.
        /// </summary>
        void AddValidations()
        {
            _customerNo.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "No Customer is required."
            });
            _customerNo.Validations.Add(new LengthFromToDigitRule
            {
                ValidationMessage = "Invalid No Customer"
            });
        }
    }
}
