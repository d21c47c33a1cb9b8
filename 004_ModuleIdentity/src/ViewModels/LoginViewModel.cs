/*
 * Collects a phone number for sign-in and checks locally that it is non-empty. It then asks the
 * identity service whether that phone may sign in. On success it pushes PinView with a PinModel
 * whose NextCommand calls back into PinAction. PinAction puts the entered PIN on the
 * LoginDeviceViewModel that SignInAsync created and pushes LoggingInView with it under "data",
 * where sign-in continues. The _viewmodel field carries the phone between these two steps.
 */
using Module.Identity.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Module.Core.Validations;
using Module.Core.Services.Settings;
using Module.Core.Services.Dialog;
using Module.Identity.Models;
using Module.Core.Models;
using Module.Core.ViewModels.Base;
using Module.Core.Services.User;
using Module.Core.Models.User;

namespace Module.Identity.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private bool _isValid;
        /// <summary>
        /// Created by SignInAsync only after the server accepts the phone; read later by PinAction
        /// when the PIN page calls back.
        /// </summary>
        private LoginDeviceViewModel _viewmodel;
        private ValidatableObject<string> _phone;
        private readonly IIdentityService _identityService;

        public LoginViewModel(IIdentityService identityService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService: navigationService, dialogService, userService, settingsService)
        {
            _phone = new ValidatableObject<string>();
            _identityService = identityService;
            // The rule is registered once here, and every later Validate call on the phone checks
            // it.
            AddValidations();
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
        public ICommand SignInCommand => new Command(async () => await SignInAsync());

        public ICommand ValidatePhoneCommand => new Command(() => ValidatePhone());

        public ICommand ForgetPinCommand => new Command(async () => await ForgetPin());


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

        }

        /// <summary>
        /// SignInAsync
        /// </summary>
        /// <returns></returns>
        private async Task SignInAsync()
        {
            try
            {
                IsBusy = true;
                // The local check runs first, so an empty phone never reaches VerifyLoginPhone.
                bool isValid = Validate();

                if (isValid)
                {
                    VerifyDeviceViewModel verification = new VerifyDeviceViewModel()
                    {
                        Phone = _phone.Value,
                    };

                    // A null result means the phone was accepted; a non-null one carries the
                    // message to show.
                    ValidationViewModel result = await _identityService.VerifyLoginPhone(verification);
                    if (result != null)
                    {
                        await DialogService.ShowAlertAsync(message: result.Message, title: "Error", buttonLabel: "OK");
                    }
                    else
                    {
                        _viewmodel = new LoginDeviceViewModel()
                        {
                            Phone = _phone.Value
                        };
                        NavigationParameters parameters = new NavigationParameters();
                        PinModel pinModel = new PinModel()
                        {
                            Title = "PIN Code",
                            NextCommand = new Func<string, Task<bool>>(async pin =>
                            {
                                return await PinAction(pin);
                            })
                        };
                        parameters.Add("data", pinModel);
                        await NavigationService.NavigateAsync("PinView", parameters);
                    }
                    // IsValid ends up true only when both the local and the server checks pass;
                    // for example, a non-empty phone rejected by the server gives false.
                    isValid = result == null;
                }

                // Skipped if an exception is thrown; the catch below resets both then.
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

        }

        private async Task<bool> PinAction(string pin)
        {
            // Guards against a PIN callback arriving before SignInAsync has created the view
            // model.
            if (_viewmodel == null)
            {
                await DialogService.ShowAlertAsync(message: "User is Null", title: "Error Occurred", buttonLabel: "OK");
                return false;
            }

            _viewmodel.Pin = pin;
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("data", _viewmodel);
            await NavigationService.NavigateAsync("LoggingInView", parameters);

            // Returns false on this path as well, so the result does not distinguish a successful
            // hand-off from the null case.
            return false;
        }
        private async Task ForgetPin()
        {
            await NavigationService.NavigateAsync("ForgetPinView");
        }

        private bool Validate()
        {
            // Only the phone is checked on this page.
            bool isValidPhone = ValidatePhone();

            return isValidPhone;
        }

        private bool ValidatePhone()
        {
            return _phone.Validate();
        }


        /// <summary>
        /// AddValidations
        /// </summary>
        private void AddValidations()
        {
            _phone.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "A phone is required."
            });
        }
    }
}
