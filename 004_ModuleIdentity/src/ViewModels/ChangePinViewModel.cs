/*
 * Drives a PIN change that is guarded by an SMS code. The view validates the old and new PIN
 * fields. VerifyDevice then requests a verification code for the stored phone number, keeps the
 * returned Sid and Hash together with both PINs in _viewmodel, and opens a verification page whose
 * callbacks are OTPSubmitAction and OTPResendAction. Submitting adds the code as Token and calls
 * ChangePin with the access token; a null result counts as success and returns to the main page,
 * while resending replaces Sid and Hash. _viewmodel is shared state that VerifyDevice must fill
 * before either callback can do any work.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using Module.Core.Services.Dialog;
using Module.Core.Models.User;
using Module.Core.ViewModels.Base;
using Module.Core.Services.User;
using System.Threading.Tasks;
using Module.Core.Validations;
using Module.Core.Services.Settings;
using Module.Core.Resources.Strings;
using Prism.Common;
using Module.Core.Resources.Fonts;
using System.Net.Http;
using IdentityModel.Client;
using System.Reflection;
using Module.Core.Models;
using System.Linq;
using System;
using Module.Identity.Models;
using Module.Identity.Services;
using Module.Core.Models.Security;

namespace Module.Identity.ViewModels
{
    public class ChangePinViewModel : ViewModelBase
    {
        #region -- Private fields --
        private ValidatableObject<string> _newPin;
        private ValidatableObject<string> _oldPin;
        /// <summary>
        /// Request under construction: null until a verification request succeeds, then updated by
        /// the resend and submit callbacks.
        /// </summary>
        private Models.ChangePinViewModel _viewmodel;
        private bool _isValid;
        /// <summary>
        /// Phone number of the signed-in user, read on navigation and sent with every verification
        /// request.
        /// </summary>
        private string _phone;
        private readonly IIdentityService _identityService;

        #endregion

        #region -- Constructor --
        public ChangePinViewModel(
            INavigationService navigationService,
            IIdentityService identityService,
            IDialogService dialogService,
            ISettingsService settingsService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _newPin = new ValidatableObject<string>();
            _oldPin = new ValidatableObject<string>();
            _identityService = identityService;

            AddValidations();
        }
        #endregion

        #region -- Public properties --
        public ValidatableObject<string> NewPin
        {
            get { return _newPin; }
            set
            {
                _newPin = value;
                RaisePropertyChanged(() => NewPin);
            }
        }
        public ValidatableObject<string> OldPin
        {
            get { return _oldPin; }
            set
            {
                _oldPin = value;
                RaisePropertyChanged(() => OldPin);
            }
        }
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }
        #endregion

        #region -- Public Commands --
        public ICommand ValidateNewPinCommand => new Command(() => ValidateNewPin());
        public ICommand ValidateOldPinCommand => new Command(() => ValidateOldPin());
        public ICommand VerifyDeviceCommand => new Command(async () => await VerifyDevice());

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The number comes from settings, not from the navigation parameters, so AuthData must
            // be set before this page is shown; if it is null, this line throws.
            _phone = SettingsService.AuthData.PhoneNumber;
        }
        #endregion

        #region -- Private helpers -
        /// <summary>
        /// Both results are computed before they are combined, so both fields are always validated.
        /// For example, an empty new PIN still lets the old PIN field run its own rules.
        /// </summary>
        private bool Validate()
        {
            var isValidPin = ValidateNewPin();
            var isValidPinOld = ValidateOldPin();

            return isValidPin && isValidPinOld ;
        }

        private bool ValidateNewPin()
        {
            return _newPin.Validate();
        }
        private bool ValidateOldPin()
        {
            return _oldPin.Validate();
        }

        private async Task VerifyDevice()
        {
            try
            {
                IsBusy = true;
                bool isValid = Validate();

                if (isValid)
                {
                    VerifyDeviceViewModel model = new VerifyDeviceViewModel
                    {
                        Phone = _phone,
                        ActionType = ActionType.ChangePin
                    };
                    
                    // The request asks for a code for a ChangePin action. If an Error comes back,
                    // its message is shown and no verification page opens.
                    var result = await _identityService.VerifyDevice(model);
                    if (result.Error != null)
                    {
                        var error = result.Error;
                        await DialogService.ShowAlertAsync(error.Message, "Error", "OK");
                    }
                    else
                    {
                        // The PIN values are copied at this point, so later edits to the fields do
                        // not reach the request. The new PIN goes into ConfirmPin.
                        _viewmodel = new Models.ChangePinViewModel
                        {
                            ConfirmPin = _newPin.Value,
                            OldPin = _oldPin.Value,
                            Hash = result.Data.Hash,
                            Phone = _phone,
                            Sid = result.Data.Sid
                        };

                        // The callbacks close over this view model, so the verification page
                        // reports back through OTPSubmitAction and OTPResendAction. MaxLength 4 is
                        // the code length handed to that page.
                        var viewModel = new DeviceVerificationModel
                        {
                            Description = "Enter the code we sent via SMS to your registered phone number",
                            NextAction = async (string code) => await OTPSubmitAction(code),
                            ResendAction = async () => await OTPResendAction(),
                            MaxLength = 4
                        };

                        var navigationParameters = new NavigationParameters();
                        navigationParameters.Add("data", viewModel);
                        await NavigationService.NavigateAsync("DeviceVerificationView", navigationParameters);

                    }
                    // IsValid ends up true only when validation passed and the service returned no
                    // error.
                    isValid = result.Error == null;
                }
                IsBusy = false;
                IsValid = isValid;
            }
            catch (System.Exception ex)
            {
                // An exception skips the reset of IsBusy above, so it is reset here.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsBusy = false;
                await DialogService.ShowAlertAsync("Please check your internet connection.", "Error", "OK");
            }
        }
        private async Task<bool> OTPResendAction()
        {
            try
            {
                // Guards against the callback running before VerifyDevice has stored a request.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(
                   "Something wrong, Please restart your app.",
                   "Error Occurred",
                   "OK");

                    return false;
                }

                // Requests a fresh code for the same phone. On success, the new Sid and Hash
                // overwrite the stored ones, so the next submit sends the values from the latest
                // request.
                var model = new VerifyDeviceViewModel
                {
                    ActionType = ActionType.ChangePin,
                    Phone = _viewmodel.Phone,
                };

                var result = await _identityService.VerifyDevice(model);
                if (result.Error != null)
                {
                    var error = result.Error;
                    await DialogService.ShowAlertAsync(error?.Message, "Error", "OK");

                    return false;
                }
                _viewmodel.Sid = result.Data.Sid;
                _viewmodel.Hash = result.Data.Hash;
                return true;

            }
            catch (Exception ex)
            {
                // The exception is reported to App Center, and the method falls through to return
                // false.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return false;
        }

        private async Task OTPSubmitAction(string code)
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(
                   "Something wrong, Please restart your app.",
                   "Error Occurred",
                   "OK");

                    return;
                }


                _viewmodel.Token = code;
                var accessToken = SettingsService.AuthAccessToken;
                // ChangePin returns an error object, or null on success. The access token comes
                // from settings, not from the verification result.
                var result = await _identityService.ChangePin(_viewmodel, accessToken);


                if (result != null)
                {
                    var error = result;
                    await DialogService.ShowAlertAsync(error?.Message, "Error", "OK");
                    // When the error's Key contains "pin", the app goes back one page so the PINs
                    // can be retyped; any other error leaves the verification page open.
                    if (error.Key.Contains("pin"))
                    {
                        await NavigationService.GoBackAsync();
                    }
                    return;
                }

                await DialogService.ShowAlertAsync(
                    "PIN Changed",
                    "Info",
                    "OK");

                // The leading slash makes this an absolute navigation, which resets the stack to
                // the main page, so back navigation cannot return into the PIN flow.
                await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
            }
            catch (Core.Exceptions.ServiceAuthenticationException ex)
            {
                // An authentication failure from the service is handed to the base class's
                // CheckAuthentication instead of being shown as an alert.
                await CheckAuthentication();
            }
            catch (System.Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Each PIN field gets two rules: one that requires a value and one that checks for six
        /// digits.
        /// </summary>
        private void AddValidations()
        {
            _newPin.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "New PIN is required."
            });
            _oldPin.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Old PIN is required."
            });
            _newPin.Validations.Add(new IsOtpSixValidRule
            {
                ValidationMessage = "PIN length must be 6 digit."
            });
            _oldPin.Validations.Add(new IsOtpSixValidRule
            {
                ValidationMessage = "PIN length must be 6 digit."
            });

        }

        #endregion
    }
}
