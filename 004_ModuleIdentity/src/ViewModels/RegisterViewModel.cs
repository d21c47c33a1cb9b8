/*
 * Runs registration across several pages. It validates first name, surname and phone locally, has
 * the identity service check the phone, then pushes PinView so the user can set a PIN. The PIN
 * callback asks the service to verify the device for Register, stores the returned Sid and Hash,
 * and opens DeviceVerificationView for an SMS code. That page gets resend and submit callbacks.
 * Submitting sends the collected RegisterPinViewModel to RegisterByPin; on success it shows a
 * message and passes phone and PIN to LoggingInView so sign-in starts at once. The _viewmodel
 * field carries this data through the page callbacks, and each callback first checks that it is
 * set.
 */
using Module.Core.Validations;
using Module.Identity.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Module.Core.ViewModels.Base;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Identity.Models;
using Module.Core.Models;
using Module.Core.Models.User;
using Microsoft.AppCenter.Crashes;

namespace Module.Identity.ViewModels
{
    public class RegisterViewModel : ViewModelBase
    {
        private bool _isValid;

        private ValidatableObject<string> _firstname;
        private ValidatableObject<string> _surname;
        private ValidatableObject<string> _phone;
        private readonly IIdentityService _identityService;
        /// <summary>
        /// Created once the server accepts the phone; later callbacks fill in Pin, Sid, Hash and
        /// Otp on it.
        /// </summary>
        private RegisterPinViewModel _viewmodel;

        public RegisterViewModel(IIdentityService identityService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService: navigationService, dialogService, userService, settingsService)
        {
            _firstname = new ValidatableObject<string>();
            _surname = new ValidatableObject<string>();
            _phone = new ValidatableObject<string>();
            _identityService = identityService;
            AddValidations();
        }

        public ValidatableObject<string> FirstName
        {
            get => _firstname;
            set
            {
                _firstname = value;
                RaisePropertyChanged(() => FirstName);
            }
        }
        public ValidatableObject<string> Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                RaisePropertyChanged(() => Surname);
            }
        }
        public ValidatableObject<string> Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }
        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// Command discards the bool that the validate method returns.
        /// </summary>
        public ICommand ValidateFirstNameCommand => new Command(() => ValidateFirstName());

        public ICommand ValidateSurnameCommand => new Command(() => ValidateSurname());

        public ICommand ValidatePhoneCommand => new Command(() => ValidatePhone());

        public ICommand ValidateUserOnServerCommand => new Command(async () => await ValidateUserOnServer());

        private bool Validate()
        {
            bool isValidPhone = ValidatePhone();
            bool isValidFirstName = ValidateFirstName();
            bool isValidSurname = ValidateSurname();

            // The non-short-circuit & makes all three validators run even after one fails; an
            // empty phone with valid names still runs the name rules and returns false.
            return isValidPhone & isValidFirstName & isValidSurname;
        }
        private bool ValidatePhone()
        {
            return _phone.Validate();
        }
        private bool ValidateFirstName()
        {
            return _firstname.Validate();
        }
        private bool ValidateSurname()
        {
            return _surname.Validate();
        }

        /// <summary>
        /// ValidateUserOnServer
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ValidateUserOnServer()
        {
            try
            {
                IsBusy = true;

                bool isValid = Validate();

                if (isValid)
                {
                    VerifyPhoneViewModel verification = new VerifyPhoneViewModel()
                    {
                        Phone = _phone.Value,
                    };

                    // A null result means the phone may register; otherwise its message is shown
                    // and no PIN page opens.
                    Core.Models.ValidationViewModel result = await _identityService.VerifyPhone(verification);
                    if (result != null)
                    {
                        await DialogService.ShowAlertAsync(message: result.Message, title: "Error", buttonLabel: "OK");
                    }
                    else
                    {
                        // The properties read here return the same backing fields that Validate
                        // just checked.
                        _viewmodel = new RegisterPinViewModel()
                        {
                            FirstName = FirstName.Value,
                            Surname = Surname.Value,
                            Phone = Phone.Value
                        };

                        NavigationParameters parameters = new NavigationParameters();

                        PinModel pinModel = new PinModel()
                        {
                            Title = "Set PIN Code",
                            NextCommand = new Func<string, Task<bool>>(async pin =>
                            {
                                return await PinAction(pin);
                            })
                        };
                        parameters.Add("data", pinModel);
                        await NavigationService.NavigateAsync("PinView", parameters);
                    }
                    // IsValid ends up true only if both the local and the server checks pass.
                    isValid = result == null;
                }

                IsBusy = false;
                IsValid = isValid;
            }
            catch (System.Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                IsValid = false;
                await DialogService.ShowAlertAsync(message: "Please check your internet connection.", title: "Error", buttonLabel: "OK");
            }

            // Returns the property, not the local value; after an exception the catch has set it
            // to false.
            return IsValid;
        }
        
        private async Task<bool> PinAction(string pin)
        {
            try
            {
                // Guards against the PIN callback arriving before the phone check has created the
                // view model.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(message: "User is Null", title: "Error Occurred", buttonLabel: "OK");
                    return false;
                }
                _viewmodel.Pin = pin;
                // The first device check sends no AppHash; OTPResendAction later sends the stored
                // Hash.
                VerifyDeviceViewModel verifyDevice = new VerifyDeviceViewModel()
                {
                    Phone = _viewmodel.Phone,
                    ActionType = ActionType.Register,
                };

                var result = await _identityService.VerifyIsNotRegisteredDevice(verifyDevice);

                // The service returns a pair: a non-null first item is an error to show, otherwise
                // the second item carries Sid and Hash.
                if (result.Item1 != null)
                {
                    await DialogService
                        .ShowAlertAsync(message: result.Item1.Message,
                        title: "Error",
                        buttonLabel: "OK");

                    return false;
                }

                // Stored on the view model so that a resend can send Hash and RegisterByPin
                // receives both values.
                _viewmodel.Sid = result.Item2.Sid;
                _viewmodel.Hash = result.Item2.Hash;

                // DeviceVerificationView is given two callbacks: NextAction submits the entered
                // code and ResendAction requests a new one. MaxLength 4 sets the expected code
                // length.
                DeviceVerificationModel deviceVerificationModel = new DeviceVerificationModel()
                {
                    Description = "Enter the code we sent via SMS to your registered phone number",
                    NextAction = new Func<string, Task>(async code =>
                    {
                        await OTPSubmitAction(code);
                    }),
                    ResendAction = new Func<Task<bool>>(async () =>
                    {
                        return await OTPResendAction();
                    }),
                    MaxLength = 4
                };

                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("data", deviceVerificationModel);
                await NavigationService.NavigateAsync("DeviceVerificationView", parameters);

                // True means the verification page was opened; an exception is only logged, shows
                // no dialog, and yields false.
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }

        /// <summary>
        /// Requests another SMS code for the same phone and returns true when new Sid and Hash
        /// values were stored.
        /// </summary>
        private async Task<bool> OTPResendAction()
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(message: "Something wrong, Please restart your app.",
                        title: "Error Occurred",
                        buttonLabel: "OK");
                    return false;
                }
                VerifyDeviceViewModel verifyDevice = new VerifyDeviceViewModel()
                {
                    ActionType = ActionType.Register,
                    AppHash=_viewmodel.Hash,
                    Phone = _viewmodel.Phone
                };

                // Each successful resend overwrites Hash and Sid, so a later submit sends the most
                // recent pair.
                var result = await _identityService.VerifyIsNotRegisteredDevice(verifyDevice);

                if (result.Item1 != null)
                {
                    await DialogService
                        .ShowAlertAsync(message: result.Item1?.Message,
                        title: "Error",
                        buttonLabel: "OK");

                    return false;
                }

                _viewmodel.Hash = result.Item2.Hash;
                _viewmodel.Sid = result.Item2.Sid;
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return false;
        }

        private async Task OTPSubmitAction(string code)
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(message: "Something wrong, Please restart your app.",
                                                       title: "Error Occurred",
                                                       buttonLabel: "OK");
                    return;
                }

                // The code is stored on the view model, so RegisterByPin receives phone, names,
                // PIN, Sid, Hash and code in one object.
                _viewmodel.Otp = code;

                // A null result means registration succeeded; otherwise its message is shown and
                // the user stays on the verification page.
                ValidationViewModel result = await _identityService.RegisterByPin(_viewmodel);

                if (result != null)
                {
                    await DialogService.ShowAlertAsync(message: result?.Message, title: "Error", buttonLabel: "OK");
                }
                else
                {
                    await DialogService.ShowAlertAsync(message: "Registration Successful", title: "Info", buttonLabel: "OK");

                    // Only phone and PIN are carried over, the same fields LoggingInView receives
                    // from the login flow.
                    LoginDeviceViewModel viewmodel = new LoginDeviceViewModel()
                    {
                        Phone = _viewmodel.Phone,
                        Pin = _viewmodel.Pin
                    };

                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("data", viewmodel);

                    // LoggingInView builds the authorization request on arrival, so registration
                    // flows straight into sign-in.
                    await NavigationService.NavigateAsync("LoggingInView", parameters);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions here are logged only; the user sees no dialog.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// AddValidations
        /// </summary>
        private void AddValidations()
        {
            _firstname.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A firstname is required."
            });
            _firstname.Validations.Add(new OnlyLetterRule
            {
                ValidationMessage = "A firstname should be letter only."
            });
            // The phone has only a non-empty rule, with no format check.
            _phone.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "phone number is required."
            });
            _surname.Validations.Add(new OnlyLetterRule
            {
                ValidationMessage = "A surname should be letter only."
            });
            // Unlike the first name, the surname is given no IsNotNullOrEmptyRule; it gets
            // OnlyLetterRule and IsNullableOrEmptyRule.
            _surname.Validations.Add(new IsNullableOrEmptyRule<string>());
        }
    }
}
