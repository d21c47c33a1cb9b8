/*
 * Backs a PIN pad of up to six characters. Input appends one entry at a time and Delete removes
 * the last. After each change, six position properties refresh, each showing a dot once the PIN
 * reaches that length, and the PIN is revalidated to update IsPinValid. The navigation parameter
 * supplies the title, whether logout is offered and the callback that judges the PIN. Submitting
 * calls that callback only for a PIN that passes validation, then clears the entry.
 */
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Core.ViewModels
{
    public class PinViewModel : ViewModelBase
    {
        public PinViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService
        )
             : base(navigationService, dialogService, userService, settingsService)
        {
            _pin = new ValidatableObject<string>();
            _title = "";
            AddValidations();
        }

        private string _title;
        private Func<string, Task<bool>> _nextAction;
        private ValidatableObject<string> _pin;
        private bool _isPinValid;
        private bool _isLogoutEnabled;

        public string Title
        {
            get => _title;
            set { _title = value; RaisePropertyChanged(() => Title); }
        }

        public bool IsPinValid
        {
            get => _isPinValid;
            set { _isPinValid = value; RaisePropertyChanged(() => IsPinValid); }
        }

        public bool IsLogoutEnabled
        {
            get => _isLogoutEnabled;
            set { _isLogoutEnabled = value; RaisePropertyChanged(() => IsLogoutEnabled); }
        }
        public ValidatableObject<string> Pin
        {
            get => _pin;
            set { _pin = value; RaisePropertyChanged(() => Pin); }
        }

        public string FirstPin => GetPinStringByPosition(1);
        public string SecondPin => GetPinStringByPosition(2);
        public string ThirdPin => GetPinStringByPosition(3);
        public string ForthPin => GetPinStringByPosition(4);
        public string FifthPin => GetPinStringByPosition(5);
        public string SixthPin => GetPinStringByPosition(6);

        /// <summary>
        /// Exposes only whether a position is filled, never the character itself. With PIN "123",
        /// positions 1 to 3 return "." and positions 4 to 6 return "".
        /// </summary>
        public string GetPinStringByPosition(int pos)
        {
            if(string.IsNullOrEmpty(Pin?.Value))
            {
                return "";
            }
            else if (Pin.Value.Length < pos)
            {
                return "";
            }

            return ".";
        }

        public System.Windows.Input.ICommand SubmitCommand
        {
            get => new Command(async () => await Next());
        }

        public System.Windows.Input.ICommand InputCommand
        {
            get => new Command<string>(x => Input(x));
        }

        public System.Windows.Input.ICommand DeleteCommand
        {
            get => new Command(() => Delete());
        }

        public System.Windows.Input.ICommand LogoutCommand
        {
            get => new Command(async () => await NavigationService.NavigateAsync("LoggingOutView"));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var data = parameters.GetValue<PinModel>("data");
            if (data != null)
            {
                IsLogoutEnabled = data.IsLogoutEnabled;
                _nextAction = data.NextCommand;
                Title = data.Title;
            }
        }

        private void AddValidations()
        {
            // The count check lets RaisePropChanged call this after every change: once the single
            // rule is present, later calls add nothing.
            if (_pin.Validations.Count != 1)
            {
                _pin.Validations.Add(new IsPinValidRule());
            }
        }

        /// <summary>
        /// An empty or null PIN is left alone; otherwise the last character goes, so "1234" becomes
        /// "123".
        /// </summary>
        private void Delete()
        {
            if (string.IsNullOrEmpty(Pin?.Value)) return;

            var value = Pin.Value;
            value = value.Remove(value.Length - 1, 1);

            Pin.Value = value;
            RaisePropChanged();
        }

        /// <summary>
        /// IsBusy ends equal to the callback's result: true after an accepted PIN, false after a
        /// rejected or invalid one. The entry is cleared only after a valid PIN was passed to the
        /// callback; an invalid entry stays for editing.
        /// </summary>
        private async Task Next()
        {
            IsBusy = true;

            IsPinValid = Validate();
            var result = false;
            if (IsPinValid)
            {
                result = await _nextAction(_pin.Value);
                // From here, IsPinValid reflects the callback's answer rather than the local rule.
                IsPinValid = result;
                Pin.Value = "";
                RaisePropChanged();
            }

            IsBusy = result;
        }

        private bool ValidatePin()
        {
            return _pin.Validate();
        }

        private bool Validate()
        {
            IsPinValid = ValidatePin();
            return IsPinValid;
        }

        /// <summary>
        /// The first entry replaces an empty or null value. Later entries are appended until the
        /// length is six; after that, input returns early without refreshing.
        /// </summary>
        private void Input(string input)
        {
            if (string.IsNullOrEmpty(Pin?.Value))
            {
                Pin.Value = input;
            }
            else
            {
                var value = Pin.Value;
                if (value.Length == 6)
                    return;
                value = value + input;
                Pin.Value = value;
            }
            RaisePropChanged();
        }

        /// <summary>
        /// All six position properties are notified because any edit can change any of them.
        /// Revalidating then keeps IsPinValid in step with the current entry.
        /// </summary>
        private void RaisePropChanged()
        {
            RaisePropertyChanged(() => FirstPin);
            RaisePropertyChanged(() => SecondPin);
            RaisePropertyChanged(() => ThirdPin);
            RaisePropertyChanged(() => ForthPin);
            RaisePropertyChanged(() => FifthPin);
            RaisePropertyChanged(() => SixthPin);

            AddValidations();
            _pin.Validate();
            IsPinValid = Pin.IsValid;
        }
    }
}
