/*
 * Prepares and submits a withdrawal from the user's wallet to a chosen bank account. Initialize,
 * started from OnNavigatedTo, takes the UserBanking from the "data" parameter and loads the wallet
 * whose balance caps the amount. Complete validates the amount, stores a WalletWithdrawalCommand
 * in _viewmodel, and opens PinView with a PinModel whose NextCommand calls RequestWithdrawal. That
 * callback adds the PIN as Key and submits the stored command. A null service result counts as
 * success and opens WithdrawalRequestedView; otherwise the result's message is shown.
 */
using Microsoft.AppCenter.Crashes;
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Withdrawal
{
    public class RequestWithdrawalViewModel : ViewModelBase
    {
        private UserBanking _banking;
        private WalletViewModel _wallet;
        /// <summary>
        /// Written by Complete and read later by RequestWithdrawal through the PIN page callback.
        /// Each Complete replaces it.
        /// </summary>
        private WalletWithdrawalCommand _viewmodel;
        private ValidatableObject<string> _amount;
        private bool _isValid;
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

        public UserBanking Banking
        {
            get => _banking;
            set
            {
                _banking = value;
                RaisePropertyChanged(() => Banking);
            }
        }

        public WalletViewModel Wallet
        {
            get => _wallet;
            set
            {
                _wallet = value;
                RaisePropertyChanged(() => Wallet);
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


        public ValidatableObject<string> Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }

        public ICommand ValidateAmountCommand => new Command(() => Validate());
        public ICommand WithdrawAllCommand => new Command(() => WithdrawAll());
        public ICommand CompleteCommand => new Command(async () => await Complete());

        public RequestWithdrawalViewModel(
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

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Not awaited. Wallet stays null until the wallet call returns, and while it is null
            // the balance cap and WithdrawAll do nothing.
            Initialize(parameters);
        }

        public async Task Initialize(INavigationParameters parameters)
        {
            try
            {
                var banking = parameters.GetValue<UserBanking>("data");
                // Without a UserBanking nothing loads, so UserInfos, Banking and Wallet stay
                // unset.
                if (banking != null)
                {
                    UserInfos = SettingsService.AuthData;
                    Banking = banking;

                    var wallet = await _walletService.GetWalletsById(UserInfos.UserId, "indonesia", SettingsService.AuthAccessToken);
                    // Only the wallet with Provider exactly "syriria" is used. If none matches,
                    // Wallet is null.
                    Wallet = wallet.FirstOrDefault(x => x.Provider == "syriria");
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
        }

        private async Task Complete()
        {
            IsBusy = true;

            // Validate may rewrite Amount.Value to the capped balance before it is parsed below.
            Validate();

            if (IsValid)
            {
                _viewmodel = new WalletWithdrawalCommand
                {
                    Amount = decimal.Parse(_amount.Value),
                    UserId = UserInfos.UserId,
                    BankingId = _banking.Id
                };

                var pinCode = new PinModel
                {
                    Title = "Enter PIN Code",
                    NextCommand = async (pin) => { return await RequestWithdrawal(pin); }
                };

                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("data", pinCode);

                await NavigationService.NavigateAsync("PinView", parameters);
            }
            // Cleared once navigation to PinView returns, not when the withdrawal finishes.
            IsBusy = false;
        }

        private async Task<bool> RequestWithdrawal(string pin)
        {
            try
            {
                // Covers a call made before Complete has built the command.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("User is Null", "Error Occurred", "OK");
                    return false;
                }

                _viewmodel.Key = pin;

                var result = await _walletService.RequestWithdrawal(_viewmodel, SettingsService.AuthAccessToken);
                // A null result means success. A non-null one carries the message shown below,
                // after which the method falls through to return false.
                if (result == null)
                {
                    await NavigationService.NavigateAsync("WithdrawalRequestedView");
                    return true;
                }

                await DialogService.ShowAlertAsync(result.Message);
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

        private bool Validate()
        {
            IsValid = ValidateAmount();
            return IsValid;
        }

        private bool ValidateAmount()
        {
            // Without a loaded wallet, or for text that is no number, nothing is capped and the
            // rules below judge the amount.
            if (!string.IsNullOrEmpty(_amount.Value) && this.Wallet != null && decimal.TryParse(_amount.Value, out decimal inputValue))
            {
                // ToInt32 truncates toward zero. Example: with a balance of 250000.75, input
                // "300000" is above it, so the amount becomes "250000". Input "250000.5" is not
                // above the balance and is kept.
                int walletValue = Decimal.ToInt32(this.Wallet.Balance);
                if (inputValue > this.Wallet.Balance)
                {
                    _amount.Value = walletValue.ToString();
                }
            }
            // Only a minimum is checked here, through the "10000" argument and the two rules from
            // AddValidations. The upper bound comes only from the cap above.
            return _amount.Validate("10000");
        }

        private void WithdrawAll()
        {
            if (this.Wallet != null)
            {
                // Same truncation as ValidateAmount, so a balance of 250000.75 fills in "250000".
                int walletValue = Decimal.ToInt32(this.Wallet.Balance);
                Amount.Value = walletValue.ToString();
            }
        }

        private void AddValidations()
        {
            _amount.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Amount is required." });
            _amount.Validations.Add(new IsNotLessThanRule { ValidationMessage = "Min Amount Rp 10.000" });
        }
    }
}
