/*
 * Drives the screen for adding a bank account. On navigation it loads the selectable bank vendors
 * for the signed-in user. On submit it validates the account number, owner name and chosen vendor,
 * builds an AddNewBankingCommand without its Key, stores it in _viewmodel, and opens the PIN view
 * with a callback. That callback, AddNewBanking, completes the stored command with the PIN and
 * sends it through the wallet service, so the pending command is the state shared between the two
 * steps. A null service result means success and leads to two back navigations and a BankingAdded
 * message.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Module.Wallet.ViewModels.Banking
{
    public class AddBankingViewModel : ViewModelBase
    {
        private readonly IWalletService _walletService;

        private       bool                _isValid;
        private       UserInfo            _userInfo;
        private       bool                _isRefreshing;
        /// <summary>
        /// Pending request built by SubmitNewBanking and completed by the PIN callback; it stays
        /// null until a valid submit has happened.
        /// </summary>
        private       AddNewBankingCommand _viewmodel;
        /// <summary>
        /// Account number and owner name carry their own rules and error messages, added once in
        /// the constructor.
        /// </summary>
        private       ValidatableObject<string> _accNum;
        private       ValidatableObject<string> _ownerName;
        private       Vendor _selectedVendor;
        private       UserBanking _banking;

        private IEnumerable<Vendor> _vendors;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public Vendor SelectedVendor
        {
            get => _selectedVendor;
            set
            {
                _selectedVendor = value;
                RaisePropertyChanged(() => SelectedVendor);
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
        public ValidatableObject<string> AccNum
        {
            get => _accNum;
            set
            {
                _accNum = value;
                RaisePropertyChanged(() => AccNum);
            }
        }
        public ValidatableObject<string> OwnerName
        {
            get => _ownerName;
            set
            {
                _ownerName = value;
                RaisePropertyChanged(() => OwnerName);
            }
        }

        /// <summary>
        /// The validatable fields must exist before AddValidations runs, because it adds rules
        /// straight to _accNum and _ownerName.
        /// </summary>
        public AddBankingViewModel(IWalletService walletService, INavigationService navigationService,
                                           ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;

            _banking = new UserBanking();

            AccNum = new ValidatableObject<string>();
            OwnerName = new ValidatableObject<string>();
            AddValidations();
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

        public IEnumerable<Vendor> Vendors
        {
            get => _vendors;
            set
            {
                _vendors = value;
                RaisePropertyChanged(() => Vendors);
            }
        }

        /// <summary>
        /// Each read of a command property returns a new Command wrapping the same private method.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SubmitNewBanking();
                });
            }
        }
        public ICommand ValidateAccNumCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateAccNum();
                });
            }
        }
        public ICommand ValidateOwnerNameCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateOwnerName();
                });
            }
        }

        /// <summary>
        /// Initialize is started without being awaited, so navigation returns before the vendors
        /// arrive; Initialize catches its own errors.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Initialize();
        }

        private async Task Initialize()
        {
            try
            {
                // Cached user data is read here. When it is null, nothing loads and Vendors stays
                // unset.
                _userInfo = SettingsService.AuthData;
                if (_userInfo != null)
                {
                    var banks = await _walletService.GetAllBankingVendors(SettingsService.AuthAccessToken);
                    // An empty vendor list is treated as a failure. A null result would make Any
                    // throw, which the general catch below turns into a tracked error and the same
                    // alert.
                    if (!banks.Any())
                    {
                        await DialogService.ShowAlertAsync("Something Goes Wrong, Please Try Again.");
                        return;
                    }

                    Vendors = banks;
                }
            }
            catch (ServiceAuthenticationException serviceAuthenticationException)
            {
                // Authentication failures are handed to the base class check instead of showing an
                // alert.
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await DialogService.ShowAlertAsync("Something Goes Wrong, Please Try Again.");
            }

        }

        private async Task SubmitNewBanking()
        {
            // Validate updates IsValid, which the next line reads, so its return value is not
            // needed here.
            Validate();
            if (IsValid)
            {
                // Key is left unset until the PIN is known. UserId relies on Initialize having
                // stored user data, and SelectedVendor is non-null because Validate checked it.
                _viewmodel = new AddNewBankingCommand
                {
                    UserId = _userInfo.UserId,
                    Vendor = SelectedVendor.Name,
                    AccountNumber = AccNum.Value,
                    OwnerName = OwnerName.Value
                };

                // NextCommand closes over this view model, so the PIN entered later completes the
                // command stored in _viewmodel.
                var pinModel = new PinModel
                {
                    Title = "Enter PIN Code",
                    NextCommand = async pin => await AddNewBanking(pin)
                };

                var parameter = new NavigationParameters();
                parameter.Add("data", pinModel);

                await NavigationService.NavigateAsync("PinView", parameter);
            }
        }
        private async Task<bool> AddNewBanking(string pin)
        {
            try
            {
                // Guards against the PIN callback running before a valid submit has created the
                // pending command.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Data in Null",
                                                       "Error Occurred",
                                                       "OK");
                    return false;
                }
                _viewmodel.Key = pin;
                
                var result = await _walletService.AddNewUserBanking(_viewmodel, SettingsService.AuthAccessToken);

                // A null result is success. Two back navigations leave both the PIN view and this
                // page, and then the BankingAdded message is published with this view model as
                // sender.
                if (result == null)
                {
                    await DialogService.ShowAlertAsync("Data berhasil tersimpan.");
                    await NavigationService.GoBackAsync();
                    await NavigationService.GoBackAsync();
                    MessagingCenter.Send(this, "BankingAdded", "");
                    return true;
                }

                // A non-null result carries the server's validation message, and the method falls
                // through to return false.
                await DialogService.ShowAlertAsync(result.Message);
            }
            catch (ServiceAuthenticationException serviceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await DialogService.ShowAlertAsync("Something Goes Wrong, Please Try Again.");
            }

            return false;
        }


        /// <summary>
        /// Uses the non-short-circuit &amp; so all three checks always run and each field gets its
        /// error. Example: an empty account number, a filled owner name and no vendor give false,
        /// true, false, so IsValid ends false after all three ran.
        /// </summary>
        private bool Validate()
        {
            var isValidAccNum = ValidateAccNum();
            var isValidOwnerName = ValidateOwnerName();
            var isValidBank = ValidateBank();

            IsValid = isValidAccNum & isValidOwnerName & isValidBank;

            return IsValid;
        }
        private bool ValidateBank()
        {
            return SelectedVendor != null;
        }
        private bool ValidateAccNum()
        {
            // The argument string is passed to the rules unchanged; its meaning is defined by
            // ValidatableObject and the length rule.
            return _accNum.Validate("10|20");
        }
        private bool ValidateOwnerName()
        {
            return _ownerName.Validate("");
        }
        /// <summary>
        /// Rules are added in order: the account number must be non-empty and pass the digit-length
        /// rule, while the owner name only needs to be non-empty.
        /// </summary>
        private void AddValidations()
        {
            _accNum.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Account number is required." });
            _accNum.Validations.Add(new LengthFromToDigitRule() { ValidationMessage = "Invalid Account Number Length" });
            _ownerName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Owner name is required." });
        }
        
    }
}
