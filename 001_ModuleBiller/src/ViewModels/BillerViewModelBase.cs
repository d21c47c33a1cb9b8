using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Models;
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
    /// What the bill screens share: the customer number and its check, the looked-up postpaid
    /// bill, and a payment made behind a PIN and the processing, success and failure screens.
    /// </summary>
    public abstract class BillerViewModelBase : ViewModelBase
    {
        bool _isValid;
        protected string _vendor;
        protected ValidatableObject<string> _customerNo;
        protected PostpaidViewModel _postpaidModel;
        protected readonly IBillerService _billerService;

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

        protected BillerViewModelBase(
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

        public ICommand CheckCommand => new Command(async () =>
        {
            await CheckServer();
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

        /// <summary>
        /// Looks up what the checked customer number offers: a bill, or prepaid options.
        /// </summary>
        protected abstract Task GetBill(string customerNo);

        /// <summary>
        /// Builds the payment request from the looked-up bill; it is held until the PIN arrives.
        /// </summary>
        protected abstract void PreparePostpaidPayment();

        protected abstract Task<bool> PostpaidPinAction(string pin);

        async Task CheckServer()
        {
            IsBusy = true;
            // A new check drops the earlier bill, so a failed one leaves nothing to pay.
            PostpaidModel = null;
            IsValid = ValidateCustomerNo();

            if (IsValid)
            {
                await GetBill(CustomerNo.Value);
            }

            IsBusy = false;
        }

        async Task PostpaidPayment()
        {
            // Nothing happens without a looked-up bill.
            if (_postpaidModel != null)
            {
                PreparePostpaidPayment();
                await OpenPin(PostpaidPinAction);
            }
        }

        protected async Task OpenPin(Func<string, Task<bool>> pinAction)
        {
            await NavigationService.NavigateAsync("PinView", new NavigationParameters
            {
                {
                    "data",
                    new PinModel { Title = "Enter PIN Code", NextCommand = async (pin) => await pinAction(pin) }
                }
            });
        }

        /// <summary>
        /// Puts the PIN on the pending request (through setKey) and opens the processing screen,
        /// which runs process, then success or the failure screen. The PIN page gets false back
        /// when no request is pending.
        /// </summary>
        protected async Task<bool> ProcessBehindPin(object request, Action setKey, Func<Task<bool>> process, Func<Task> success)
        {
            if (request == null)
            {
                await DialogService.ShowAlertAsync($"Data in Null", "Error Occurred", "OK");
                return false;
            }

            setKey();

            var model = new ProcessingBillModel
            {
                ProcessCommand = process,
                SuccessCommand = success,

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

        protected async Task ShowBillPaid()
        {
            await NavigationService.NavigateAsync("BillPaymentSuccessView");
        }

        /// <summary>
        /// Runs a payment call. A null result means the payment went through; a returned object
        /// carries an error Message shown to the user.
        /// </summary>
        protected async Task<bool> Pay(Func<Task<ValidationViewModel>> payment)
        {
            try
            {
                var result = await payment();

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

        protected bool ValidateCustomerNo()
        {
            return _customerNo.Validate(null);
        }

        /// <summary>
        /// Runs a postpaid bill lookup. A non-empty ErrorMessage means no bill, so there is
        /// nothing to pay.
        /// </summary>
        protected async Task GetPostpaid(Func<Task<PostpaidViewModel>> lookup)
        {
            try
            {
                var result = await lookup();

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
