/*
 * Resets a forgotten PIN in three steps: the user enters a phone number, then chooses a new PIN on
 * a PIN page, then enters an SMS code on a verification page. VerifyDevice only validates the
 * phone and opens the PIN page. PinAction stores the new PIN, requests a ResetPin code and opens
 * the verification page. OTPSubmitAction sends the phone, PIN, code, Sid and Hash to ForgetPin
 * and, on success, moves on to logging in with the new PIN. All steps share the request in
 * _viewmodel, which VerifyDevice creates and the later callbacks fill in.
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
using System;
using Module.Identity.Models;
using Module.Identity.Services;
using Module.Core.Models.Security;
using Module.Core.Models.Menu;

namespace Module.Identity.ViewModels
{
    public class ForgetPinViewModel : ViewModelBase
    {
        #region -- Private fields --
        private ValidatableObject<string> _phone;

        private bool _isValid;
        /// <summary>
        /// Reset request shared by the three steps. Each successful VerifyDevice run replaces it,
        /// so entering the phone again starts a new request.
        /// </summary>
        private IssueResetPinViewModel _viewmodel;
        private readonly IIdentityService _identityService;
        #endregion

        #region -- Constructor --
        public ForgetPinViewModel(
            IIdentityService identityService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _phone = new ValidatableObject<string>();
            _identityService = identityService;
            AddValidations();
        }
        #endregion
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

        }
        #region -- Public properties --
        public ValidatableObject<string> Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                RaisePropertyChanged(() => Phone);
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
        public ICommand ValidatePhoneCommand => new Command(() => ValidatePhone());
        public ICommand VerifyDeviceCommand => new Command(async () => await VerifyDevice());

        #endregion

        #region -- Private helpers -
        private bool Validate()
        {
            var isValidPhone = ValidatePhone();

            return isValidPhone;
        }
        
        private bool ValidatePhone()
        {
            return _phone.Validate();
        }

        private async Task VerifyDevice()
        {
            // No service call happens at this step; the verification code is requested in
            // PinAction, after the PIN has been chosen.
            IsBusy = true;
            bool isValid = Validate();
            if (isValid)
            {
                _viewmodel = new IssueResetPinViewModel
                {
                    Phone = _phone.Value
                };
                // NextCommand routes the PIN entered on PinView into PinAction.
                PinModel viewModel = new PinModel
                {
                    Title = "Set PIN baru",
                    NextCommand = async (string pin) => await PinAction(pin),
                };
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add("data", viewModel);
                await NavigationService.NavigateAsync("PinView", navigationParameters);

            }
            IsBusy = false;
            // Here IsValid reflects only the phone validation.
            IsValid = isValid;
        }
        private async Task<bool> PinAction(string pin)
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(
                    "User is Null",
                    "Error Occurred",
                    "OK");
                }

                // The new PIN is held only in memory until OTPSubmitAction sends it with the code.
                _viewmodel.NewPin = pin;

                var model = new VerifyDeviceViewModel
                {
                    Phone = _viewmodel.Phone,
                    ActionType = ActionType.ResetPin
                };

                // Requests a ResetPin code for the entered phone. If an Error comes back, its
                // message is shown and the method returns false without opening the verification
                // page.
                var result = await _identityService.VerifyDevice(model);
                if (result.Error != null)
                {
                    var error = result.Error;
                    await DialogService.ShowAlertAsync(error.Message, "Error", "OK");
                    return false;
                }
                // The Sid and Hash from this response must accompany the code in OTPSubmitAction.
                _viewmodel.Hash = result.Data.Hash;
                _viewmodel.Sid = result.Data.Sid;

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
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception is reported to App Center and the method returns false.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return false;
        }

        private async Task<bool> OTPResendAction()
        {
            try
            {
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync(
                   "Something wrong, Please restart your app.",
                   "Error Occurred",
                   "OK");

                    return false;
                }

                var model = new VerifyDeviceViewModel
                {
                    ActionType = ActionType.ResetPin,
                    Phone = _viewmodel.Phone,
                };

                // On success, the Sid and Hash of the fresh request replace the stored ones.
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

                // Unlike ChangePin, ForgetPin is called without an access token. The request now
                // carries the phone, new PIN, code, Sid and Hash.
                var result = await _identityService.ForgetPin(_viewmodel);


                if (result.Error != null)
                {
                    var error = result.Error;
                    await DialogService.ShowAlertAsync(error?.Message, "Error", "OK");
                    return;
                }

                var page = new NavigationParameters();
                // After a successful reset, the stored phone and new PIN are passed to
                // LoggingInView under "data" as a LoginDeviceViewModel.
                LoginDeviceViewModel model = new LoginDeviceViewModel
                {
                    Phone = _viewmodel.Phone,
                    Pin = _viewmodel.NewPin
                };
                page.Add("data", model);
                await NavigationService.NavigateAsync("LoggingInView", page);
            }
            catch (System.Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        private void AddValidations()
        {
            // The phone field has only a rule requiring a value, so any non-empty text lets
            // VerifyDevice continue to the PIN step.
            _phone.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "phone number is required."
            });
            
        }

        #endregion


    }
}
