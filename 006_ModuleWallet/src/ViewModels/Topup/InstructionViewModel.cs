/*
 * Drives a wallet top-up screen: the user builds an amount from typed text and preset buttons, the
 * amount is validated, and a top-up request goes to the wallet service. OnNavigatedTo must run
 * first, because it loads the signed-in user and the TopupStep whose Editable flag picks the
 * screen mode and title. Validation recomputes the transfer figure by swapping the last three
 * digits of the amount for the last three digits of the user's phone number. That merged figure,
 * not the typed one, is what gets copied and requested. A non-empty top-up id leads to the audit
 * view; anything else shows a failure alert.
 */
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models;
using Module.Wallet.Models.Topup;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Topup
{
    public class InstructionViewModel : ViewModelBase
    {
        private bool _isInstructionStep;
        private TopupStep _step;
        private string _vaTitle;
        private ValidatableObject<string> _amount;
        private bool _isValid;
        /// <summary>
        /// Holds the merged digits without the "Rp " prefix, which only the AmountToTransfer getter
        /// adds. This raw form is what CopyAmount copies and Complete parses as a decimal, and it
        /// stays null until the AmountToTransfer setter first runs.
        /// </summary>
        private string _amountToTransfer;
        private readonly IWalletService _walletService;
        private UserInfo _userInfo;

        public UserInfo UserInfos
        {
            get => _userInfo;
            set
            {
                _userInfo = value;
                RaisePropertyChanged(() => UserInfos);
            }
        }

        public InstructionViewModel(
           IWalletService walletService,
           INavigationService navigationService,
           ISettingsService settingsService,
           IDialogService dialogService,
           IUserService userService)
           : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;

            _amount = new ValidatableObject<string>();
            AddValidations();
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

        public string VATitle
        {
            get { return _vaTitle; }
            set
            {
                _vaTitle = value;
                RaisePropertyChanged(() => VATitle);
            }
        }

        public string AmountToTransfer
        {
            get { return "Rp " + _amountToTransfer; }
            // The assigned value is ignored. Any assignment recomputes _amountToTransfer from
            // Amount and the phone number and then notifies, so ValidateAmount assigns an empty
            // string only to trigger this.
            set
            {
                MergeAmountAndPhone();
                RaisePropertyChanged(() => AmountToTransfer);
            }
        }


        public ValidatableObject<string> Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }

        public bool IsInstructionStep
        {
            get => _isInstructionStep;
            set
            {
                _isInstructionStep = value;
                RaisePropertyChanged(() => IsInstructionStep);
            }
        }

        public TopupStep Step
        {
            get => _step;
            set
            {
                _step = value;
                RaisePropertyChanged(() => Step);
            }
        }


        /// <summary>
        /// Each read of these command properties builds a new Command instance. The commands keep
        /// no state of their own and only forward to the private methods below.
        /// </summary>
        public ICommand CopyAmountCommand => new Command(async () => await CopyAmount());
        public ICommand CopyVirtualAccountCommand => new Command(async () => await CopyVirtualAccount());
        public ICommand ValidateAmountCommand => new Command(() => Validate());

        public ICommand AddAmountCommand => new Command<string>((string amount) => AddAmount(amount));
        public ICommand ConfirmAmountCommand => new Command(() => ConfirmAmount());
        public ICommand CompleteCommand => new Command(async () => await Complete());

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            UserInfos = SettingsService.AuthData;

            // The "data" parameter carries the TopupStep. When it is null, Step, IsInstructionStep
            // and VATitle keep their previous values.
            TopupStep viewModel = parameters.GetValue<TopupStep>("data");
            if (viewModel != null)
            {
                this.Step = viewModel;
                // Editable both starts the screen in the instruction step and selects the title.
                // ConfirmAmount later flips only the step flag, never the title.
                this.IsInstructionStep = this.Step.Editable;

                if (this.Step.Editable)
                {
                    VATitle = "TRANSFER TO";
                }
                else
                {
                    VATitle = "VIRTUAL ACCOUNT NO";
                }
            }
        }

        /// <summary>
        /// Example: Amount "150000" with phone "08123456789" gives front "150" and back "789", so
        /// the result is "150789". An amount of three digits or fewer is kept whole, so "500" gives
        /// "500789". A null amount gives "0".
        /// </summary>
        private void MergeAmountAndPhone()
        {
            if (this.Amount.Value == null)
            {
                _amountToTransfer = "0";
                return;
            }

            string amount = this.Amount.Value;
            string frontAmount = "";
            if (amount.Length > 3)
            {
                frontAmount = amount.Substring(0, amount.Length - 3);
            }
            else
            {
                frontAmount = amount;
            }
            // Reads UserInfos, so OnNavigatedTo must have loaded AuthData before any validation
            // runs.
            string backNumber = UserInfos.PhoneNumber.Substring(UserInfos.PhoneNumber.Length - 3, 3);

            this._amountToTransfer = (frontAmount) + (backNumber);
        }

        private void ConfirmAmount()
        {
            // Toggles rather than sets, so each ConfirmAmountCommand flips IsInstructionStep back
            // and forth.
            this.IsInstructionStep = !this.IsInstructionStep;
        }

        private async Task Complete()
        {
            try
            {
                // Validate runs before IsBusy is set and, through ValidateAmount, refreshes
                // _amountToTransfer, which the request below parses. For example, a typed 150000
                // with a phone ending in 789 requests 150789.
                Validate();

                IsBusy = true;
                if (this.IsValid)
                {
                    var viewmodel = new WalletTopupCommand
                    {
                        Amount = Decimal.Parse(_amountToTransfer),
                        UserId = UserInfos.UserId,
                        VendorName = this.Step.Vendor
                    };

                    // The returned string is the top-up id; null or empty counts as failure.
                    var topupId = await _walletService.RequestTopup(viewmodel, SettingsService.AuthAccessToken);
                    if (!String.IsNullOrEmpty(topupId))
                    {
                        var parameters = new NavigationParameters();
                        parameters.Add("data", topupId);
                        await NavigationService.NavigateAsync("RequestAuditView", parameters);
                    }
                    else
                    {
                        await this.DialogService.ShowAlertAsync("Your Top-up request has failed. Please Try again.");
                    }
                }
            }
            catch (ServiceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            // Both catches swallow their exception, so IsBusy is cleared on every path, including
            // an invalid amount.
            IsBusy = false;
        }

        private bool Validate()
        {
            IsValid = ValidateAmount();
            return IsValid;
        }

        private bool ValidateAmount()
        {
            AmountToTransfer = "";
            // The merge above runs first, but the rules check Amount itself, not the merged
            // figure. The "10000|1000000" argument goes to ValidatableObject.Validate together
            // with the two rules added in AddValidations.
            return _amount.Validate("10000|1000000");
        }

        private void AddAmount(string amount)
        {
            int value = 0;
            if (this.Amount.Value != null)
            {
                // An entry that is empty or not whole digits counts as 0, so the preset replaces
                // it.
                int.TryParse(this.Amount.Value, out value);
            }

            // int.Parse needs the preset parameter to be whole digits. Example: "950000" plus
            // "100000" gives 1050000, which is capped to "1000000"; "50000" plus "100000" gives
            // "150000".
            int total = value + int.Parse(amount);
            if (total > 1000000)
            {
                this.Amount.Value = "1000000";
            }
            else
            {
                this.Amount.Value = total.ToString();
            }
        }

        /// <summary>
        /// Called once from the constructor on the _amount instance it created. A ValidatableObject
        /// assigned later through the Amount setter does not get these rules here.
        /// </summary>
        private void AddValidations()
        {
            _amount.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Amount is required." });
            _amount.Validations.Add(new IsNotLessAndNotMoreThanRule { ValidationMessage = "Min Amount Rp 10.000 and Max Amount Rp 1.000.000" });
        }

        private async Task CopyVirtualAccount()
        {
            // Copies the VA number from the current Step, so a step must have come in through
            // OnNavigatedTo.
            await Clipboard.SetTextAsync(this.Step.VANo);
        }

        private async Task CopyAmount()
        {
            await Clipboard.SetTextAsync(_amountToTransfer);
        }
    }
}
