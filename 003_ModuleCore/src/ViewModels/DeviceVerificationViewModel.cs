/*
 * Drives a one-time-code entry screen. The navigation parameter supplies the description, the code
 * length and two callbacks: one submits the entered code and one requests a new code. Construction
 * starts a five-minute countdown and asks the SMS service to listen. When the global SMS event
 * fires, its text becomes the code and is submitted as if the user had pressed submit. A length of
 * 4 or 6 adds the matching rule, which Validate checks before the submit callback runs. Resending
 * clears the code and restarts the countdown only when the resend callback reports success.
 */
using Module.Core.Events;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.Sms;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Core.ViewModels
{
    public class DeviceVerificationViewModel : ViewModelBase
    {
        public DeviceVerificationViewModel(IDependencyService dependencyService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _smsService = dependencyService.Get<ISmsService>();
            _code = new ValidatableObject<string>();
            StartTimer();

            // GlobalEvents is static, so the handler stays subscribed until Destroy removes it;
            // removing it first keeps this instance from being registered twice.
            GlobalEvents.OnSMSReceived -= GlobalEvents_OnSMSReceived;
            GlobalEvents.OnSMSReceived += GlobalEvents_OnSMSReceived;
        }

        /// <summary>
        /// The whole message text is taken as the code, with nothing extracted from it. Submitting
        /// through SubmitCommand applies the same validation as a manual submit.
        /// </summary>
        private void GlobalEvents_OnSMSReceived(object sender, SMSEventArgs e)
        {
            _code.Value = e.Message;
            SubmitCommand.Execute(null);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Unsubscribing from the static event drops its reference to this instance, so later
            // messages no longer submit on a destroyed page.
            GlobalEvents.OnSMSReceived -= GlobalEvents_OnSMSReceived;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // When the parameter is absent, the title, description and both callbacks stay unset
            // and no validation rule is added.
            var data = parameters.GetValue<DeviceVerificationModel>("data");
            if (data != null)
            {
                Description = data.Description;
                _nextAction = data.NextAction;
                _resendAction = data.ResendAction;
                MaxLength = data.MaxLength;
                Title = "Device Verification";
                // Only lengths 4 and 6 get a rule; any other MaxLength adds none.
                if (MaxLength == 4)
                {
                    AddFourValidations();
                }
                else if (MaxLength == 6)
                {
                    AddSixValidations();
                }
            }
        }

        /// <summary>
        /// Returns whether a new code was sent; ResendCodeAsync resets the entry only on true.
        /// </summary>
        private Func<Task<bool>> _resendAction;
        /// <summary>
        /// Receives the entered code once it passes validation.
        /// </summary>
        private Func<string, Task> _nextAction;
        private ValidatableObject<string> _code;
        private string _timer;
        private bool _isExpired;
        private TimeSpan _timeSpan;
        private string _description;
        private bool _isValid;
        private int _maxLength;
        private string _title;
        private readonly ISmsService _smsService;
        /// <summary>
        /// Counts StartTimer calls; each tick compares its captured value with this one, so only
        /// the newest countdown keeps running.
        /// </summary>
        private int _timerId;

        public string Title
        {
            get => _title;
            set { _title = value; RaisePropertyChanged(() => Title); }
        }
        public int MaxLength
        {
            get => _maxLength;
            set { _maxLength = value; RaisePropertyChanged(() => MaxLength); }
        }
        public string Description
        {
            get => _description;
            set { _description = value; RaisePropertyChanged(() => Description); }
        }
        public ValidatableObject<string> Code
        {
            get => _code;
            set { _code = value; RaisePropertyChanged(() => Code); }
        }
        public bool IsExpired
        {
            get => _isExpired;
            set { _isExpired = value; RaisePropertyChanged(() => IsExpired); }
        }
        public bool IsValid
        {
            get => _isValid;
            set { _isValid = value; RaisePropertyChanged(() => IsValid); }
        }
        public string Timer
        {
            get => _timer;
            set { _timer = value; RaisePropertyChanged(() => Timer); }
        }
        /// <summary>
        /// Setting this also refreshes Timer as minutes and seconds; for example, 4 minutes 59
        /// seconds shows "04:59".
        /// </summary>
        public TimeSpan TimeSpan
        {
            get => _timeSpan;
            set
            {
                _timeSpan = value;
                Timer = _timeSpan.ToString(@"mm\:ss");
                RaisePropertyChanged(() => TimeSpan);
            }
        }

        public System.Windows.Input.ICommand ValidateCodeCommand
        {
            get => new Command(() => ValidateCode());
        }

        public System.Windows.Input.ICommand ResendCodeCommand
        {
            get => new Command(async () => await ResendCodeAsync());
        }

        public System.Windows.Input.ICommand SubmitCommand
        {
            get => new Command(async () => await SubmitAsync());
        }

        private bool Validate()
        {
            return ValidateCode();
        }

        private bool ValidateCode()
        {
            return _code.Validate();
        }

        /// <summary>
        /// On a false result, the current code and the running countdown are left unchanged.
        /// </summary>
        private async Task ResendCodeAsync()
        {
            IsBusy = true;
            var sent = await _resendAction.Invoke();
            if (sent)
            {
                Code.Value = "";
                StartTimer();
            }
            IsBusy = false;
        }

        /// <summary>
        /// The code reaches the callback only when the rules accept it; otherwise nothing is sent
        /// and IsBusy returns to false.
        /// </summary>
        private async Task SubmitAsync()
        {
            IsBusy = true;

            var valid = Validate();
            if (valid)
                await _nextAction.Invoke(_code.Value);

            IsBusy = false;
        }

        private void AddSixValidations()
        {
            _code.Validations.Add(new IsOtpSixValidRule());
        }

        private void AddFourValidations()
        {
            _code.Validations.Add(new IsOtpFourValidRule());
        }

        /// <summary>
        /// Each start clears the expired flag, re-arms the SMS listener and resets the countdown to
        /// five minutes, ticking once per second.
        /// </summary>
        private void StartTimer()
        {
            IsExpired = false;
            _smsService.ListenToSmsRetriever();
            TimeSpan = TimeSpan.FromMinutes(5);
            var timerId = ++_timerId;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // A timer from an earlier start stops, so only one counts down.
                if (timerId != _timerId)
                {
                    return false;
                }
                // Returning true keeps Device.StartTimer repeating and false stops it. From 05:00
                // the count reaches 00:00 after 300 ticks; the 301st tick marks the code expired
                // and ends the timer.
                if (TimeSpan > TimeSpan.FromSeconds(0))
                {
                    TimeSpan -= TimeSpan.FromSeconds(1);
                }
                else
                {
                    IsExpired = true;
                    return false;
                }
                return true;
            });
        }
    }
}
