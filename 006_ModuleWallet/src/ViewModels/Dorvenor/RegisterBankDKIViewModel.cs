/*
 * Collects the details needed to activate a DorveNor Pay account, checks them, and runs an SMS
 * one-time-code round trip before sending the activation. OnNavigatedTo loads the signed-in user
 * from settings. ActivateBankDKICommand then validates every field, builds a
 * BankDKIActivationCommand held in _viewmodel, requests a code for the user's phone and opens
 * DeviceVerificationView. That view calls back into OTPSubmitAction with the entered code, or into
 * OTPResendAction for a new code. Both callbacks read and update the same _viewmodel, so they can
 * only go further once ActivateBankDKI has reached the code request. A successful activation
 * resets navigation to the main view.
 */
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.Security;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.RedirectNavigation;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Identity.Models;
using Module.Identity.Services;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Dorvenor
{
    public class RegisterBankDKIViewModel : ViewModelBase
    {
        public RegisterBankDKIViewModel(
            IWalletService walletService,
            IIdentityService identityService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
             : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            _identityService = identityService;
            _placeOfBirth = new ValidatableObject<string>();
            _email = new ValidatableObject<string>();
            _pin = new ValidatableObject<string>();
            _confirmPin = new ValidatableObject<string>();
            // MaxDate caps the birth date at today. The default birth date is 1095 days (three
            // 365-day years) before today, so it already passes ValidateDateOfBirth, which needs a
            // date before today.
            MaxDate = DateTime.Today;
            DateOfBirth = DateTime.Today.Subtract(TimeSpan.FromDays(1095));
            // This must run after the four ValidatableObject fields are created, because it adds
            // rules to those very objects; replacing a field through its property setter later
            // drops its rules.
            this.AddValidations();
        }

        #region -----Variables -----
        /// <summary>
        /// Filled from SettingsService.AuthData in Initialize; the user id, names and phone number
        /// sent by activation and by both code requests all come from here.
        /// </summary>
        private UserInfo _userInfo;
        private bool _isValid;
        private ValidatableObject<string> _placeOfBirth;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _pin;
        private ValidatableObject<string> _confirmPin;
        private DateTime _dateOfBirth;
        /// <summary>
        /// The activation request being built. It stays null until a valid ActivateBankDKI run,
        /// gets Hash and Sid from each code request, and gets Otp just before it is sent.
        /// </summary>
        private BankDKIActivationCommand _viewmodel;
        private readonly IWalletService _walletService;
        private readonly IIdentityService _identityService;

        #endregion
        #region -----Properties-----

        public DateTime MaxDate { get; set; }
        public UserInfo UserInfos
        {
            get { return _userInfo; }
            set { _userInfo = value; RaisePropertyChanged(() => UserInfos); }
        }
        public ValidatableObject<string> Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChanged(() => Email); }
        }
        public ValidatableObject<string> PlaceOfBirth
        {
            get { return _placeOfBirth; }
            set { _placeOfBirth = value; RaisePropertyChanged(() => PlaceOfBirth); }
        }
        public ValidatableObject<string> Pin
        {
            get { return _pin; }
            set { _pin = value; RaisePropertyChanged(() => Pin); }
        }
        public ValidatableObject<string> ConfirmPin
        {
            get { return _confirmPin; }
            set { _confirmPin = value; RaisePropertyChanged(() => ConfirmPin); }
        }
        public DateTime DateOfBirth
        {
            get { return _dateOfBirth; }
            set { _dateOfBirth = value; RaisePropertyChanged(() => DateOfBirth); }
        }
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; RaisePropertyChanged(() => IsValid); }
        }

        #endregion

        #region -----Commands-----
        /// <summary>
        /// Each getter builds a new Command on every read; the commands keep no state of their own.
        /// </summary>
        public ICommand ValidatePlaceOfBirthCommand => new Command(() => ValidatePlaceOfBirth());
        public ICommand ValidateEmailCommand => new Command(() => ValidateEmail());
        public ICommand ValidatePinCommand => new Command(() => ValidatePin());
        public ICommand ValidateConfirmPinCommand => new Command(() => ValidateConfirmPin());
        public ICommand ValidateDateOfBirthCommand => new Command(() => ValidateDateOfBirth());
        public ICommand ActivateBankDKICommand => new Command(async () => await ActivateBankDKI());

        #endregion
        #region -----Overrides-----

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Initialize();
        }

        #endregion

        /// <summary>
        /// Copies the stored auth data into UserInfos; it contains no await, so the copy is done by
        /// the time OnNavigatedTo returns.
        /// </summary>
        public async Task Initialize()
        {
            UserInfos = SettingsService.AuthData;
        }
        private bool Validate()
        {
            var isPlaceOfBirthValid = ValidatePlaceOfBirth();
            var isDateOfBirthValid = ValidateDateOfBirth();
            var isEmailValid = ValidateEmail();
            var isPinValid = ValidatePin();
            var isConfirmPinValid = ValidateConfirmPin();
            // The non-short-circuit & makes all five checks run even after one fails, so every
            // field is validated in one pass; with && an empty place of birth would stop the PIN
            // fields from being checked at all.
            IsValid = isPlaceOfBirthValid
                & isDateOfBirthValid
                & isEmailValid
                & isPinValid
                & isConfirmPinValid;
            return IsValid;
        }

        private bool ValidatePlaceOfBirth()
        {
            return _placeOfBirth.Validate();
        }
        private bool ValidateDateOfBirth()
        {
            // Strict less-than: a birth date of today fails and yesterday passes.
            return _dateOfBirth < DateTime.Today;
        }
        private bool ValidateEmail()
        {
            return _email.Validate();
        }
        private bool ValidatePin()
        {
            return _pin.Validate();
        }
        private bool ValidateConfirmPin()
        {
            // The current PIN value is handed to the confirm field's validation, so the comparison
            // always uses whatever PIN is entered at that moment.
            return _confirmPin.Validate(_pin.Value);
        }
        private async Task<bool> ActivateBankDKI()
        {
            IsBusy = true;
            // Validate sets IsValid itself; the result is stored again and decides whether
            // anything is sent.
            IsValid = Validate();
            if (IsValid)
            {
                // The date is sent as yyyy-MM-dd, e.g. 7 March 1990 becomes "1990-03-07", and the
                // PIN goes in the Password field. Names and user id come from _userInfo, not from
                // the form.
                _viewmodel = new BankDKIActivationCommand
                {
                    UserId = _userInfo.UserId,
                    Email = _email.Value,
                    DateOfBirth = _dateOfBirth.ToString("yyyy-MM-dd"),
                    FirstName = _userInfo.FirstName,
                    LastName = _userInfo.Surname,
                    PlaceOfBirth = _placeOfBirth.Value,
                    Password = _pin.Value
                };
                // The code request uses ActionType.ChangePin and the stored phone number;
                // OTPResendAction builds the same request for a new code.
                var verifyDeviceModel = new VerifyDeviceViewModel()
                {
                    Phone = _userInfo.PhoneNumber,
                    ActionType = ActionType.ChangePin
                };
                // A failed OTP request is logged and told to the user, and IsBusy is still
                // cleared below.
                try
                {
                    var (validationMessage, otpData) = await _identityService.VerifyDevice(verifyDeviceModel);
                    // A non-null validation message means the service refused the request: the
                    // user sees it, no navigation happens and IsBusy is cleared below.
                    if (validationMessage != null)
                    {
                        await DialogService.ShowAlertAsync(validationMessage.Message, "Error", "OK");
                    }
                    else
                    {
                        // Hash and Sid tie the later code to this request; a resend replaces both
                        // on the same object.
                        _viewmodel.Hash = otpData.Hash;
                        _viewmodel.Sid = otpData.Sid;
                        // DeviceVerificationView gets only these callbacks, so the code itself is
                        // handled here. MaxLength is 4 for the code, separate from the PIN rules
                        // in AddValidations.
                        var model = new DeviceVerificationModel
                        {
                            Description = "Enter the code we sent via SMS to your registered phone number",
                            NextAction = async (string code) =>
                            {
                                await OTPSubmitAction(code);
                            },
                            ResendAction = async () =>
                            {
                                return await OTPResendAction();
                            },
                            MaxLength = 4
                        };
                        var navigationParameter = new NavigationParameters();
                        navigationParameter.Add("data", model);
                        await NavigationService.NavigateAsync("DeviceVerificationView", navigationParameter);
                    }
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    await DialogService.ShowAlertAsync("Something Goes Wrong, Please Try Again.", "Error", "OK");
                }
            }
            // Reached after a failed validation, a refused request, a navigation or a caught
            // exception. The returned bool is not used by ActivateBankDKICommand.
            IsBusy = false;
            return IsValid;
        }

        /// <summary>
        /// Returns true only when a new Hash and Sid were stored. It returns false when there is no
        /// request yet, when the service sends back a message, or when an exception is thrown; an
        /// exception is logged with no alert.
        /// </summary>
        private async Task<bool> OTPResendAction()
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Something wrong, Please restart your app.",
                        "Error Occurred", "OK");
                    return false;
                }

                //refer to step 1 to resend new OTP
                var verifyModel = new VerifyDeviceViewModel()
                {
                    ActionType = ActionType.ChangePin,
                    Phone = _userInfo.PhoneNumber
                };

                var (validationMessages, otpData) = await _identityService.VerifyDevice(verifyModel);
                if (validationMessages != null)
                {
                    await DialogService.ShowAlertAsync(validationMessages?.Message, "Error", "OK");
                    return false;
                }
                _viewmodel.Sid = otpData.Sid;
                _viewmodel.Hash = otpData.Hash;
                return true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return false;
            }
        }
        /// <summary>
        /// Sends the activation with the entered code and the stored access token; a null reply
        /// message means success.
        /// </summary>
        private async Task OTPSubmitAction(string code)
        {
            try
            {
                // _viewmodel is null when this is reached without ActivateBankDKI having built a
                // request.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Data is Null", "Error Occurred", "OK");
                    return;
                }
                _viewmodel.Otp = code;
                var message = await _walletService.DorvenorActivation(_viewmodel, SettingsService.AuthAccessToken);
                if (message != null)
                {
                    await DialogService.ShowAlertAsync(message.Message, "Error", "OK");
                    // On a refusal the user sees the service message and is taken back one page.
                    await NavigationService.GoBackAsync();
                    return;
                }
                await DialogService.ShowAlertAsync("Aktivasi DorveNor Pay Berhasil",
                    "Info", "OK");
                // The leading slash makes an absolute Prism path, which replaces the whole
                // navigation stack with the main view, so back navigation cannot return to the
                // form or code pages.
                await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
            }
            catch (ServiceAuthenticationException)
            {
                // An authentication failure goes to the base class's CheckAuthentication with no
                // alert here. This catch has to come before the general one, since C# rejects a
                // catch for a derived type placed after its base type.
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                await DialogService.ShowAlertAsync("Something Goes Wrong, Please Try Again.", "Error", "OK");
            }
        }
        /// <summary>
        /// Rules go into each field in the order written: the not-empty rule first, then the
        /// 6-digit rule for both PIN fields, and for the confirm field also IsEqualRule.
        /// </summary>
        private void AddValidations()
        {
            this._placeOfBirth.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Tempat lahir harus di isi." });
            this._email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email harus di isi." });
            this._pin.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "PIN baru harus di isi." });
            this._confirmPin.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "PIN Konfirmasi harus di isi." });
            this._pin.Validations.Add(new IsOtpSixValidRule { ValidationMessage = "Panjang PIN harus 6 digit." });
            this._confirmPin.Validations.Add(new IsOtpSixValidRule { ValidationMessage = "Panjang PIN harus 6 digit." });
            this._confirmPin.Validations.Add(new IsEqualRule { ValidationMessage = "PIN Konfirmasi tidak sesuai dengan PIN baru." });
        }
    }
}
