/*
 * Shows the user's saved bank accounts in edit mode and handles deletion. Navigation starts
 * Initialize, which caches the signed-in user and calls Refresh to load accounts from the wallet
 * service; the refresh, added and deleted commands all reload the same way. Deleting builds a
 * RemoveBankingCommand, stores it in _viewmodel and opens the PIN view, whose callback sets the
 * PIN as Key and sends the removal. A null result from the service counts as success, after which
 * one back navigation happens and a BankingDeleted message is published.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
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
    public class BankingListViewModel : ViewModelBase
    {
        private readonly IWalletService _walletService;

        private       UserInfo            _userInfo;

        private       bool                _isRefreshing;
        /// <summary>
        /// Defaults to true; each loaded account also gets its own IsEditMode set to true in
        /// Refresh.
        /// </summary>
        private       bool _isEditMode = true;

        /// <summary>
        /// Pending removal shared between DeleteBank and the PIN callback.
        /// </summary>
        private RemoveBankingCommand _viewmodel;

        private IEnumerable<UserBanking> _userBankings;

        public bool IsEditMode
        {
            get => _isEditMode;
            set
            {
                _isEditMode = value;
                RaisePropertyChanged(() => IsEditMode);
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public BankingListViewModel(IWalletService walletService, INavigationService navigationService, 
                                    ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            

            // Empty placeholder so bindings have a sequence before the first load; Refresh
            // replaces it.
            _userBankings = new ObservableCollection<UserBanking>();
        }
        public IEnumerable<UserBanking> UserBankings
        {
            get => _userBankings;
            set
            {
                _userBankings = value;
                RaisePropertyChanged(() => UserBankings);
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Refresh();
                });
            }
        }
        public ICommand DeleteBankCommand
        {
            get
            {
                return new Command<string>(async (id) =>
                {
                    await DeleteBank(id);
                });
            }
        }
        public ICommand AddBankCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await AddBank();
                });
            }
        }
        /// <summary>
        /// This command and BankDeletedCommand only reload the list.
        /// </summary>
        public ICommand BankAddedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Refresh();
                });
            }
        }
        public ICommand BankDeletedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Refresh();
                });
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Not awaited: the page finishes navigating while accounts load, and Refresh handles
            // its own errors.
            Initialize();
        }

        public async Task Initialize()
        {
            _userInfo = SettingsService.AuthData;
            await Refresh();
        }
        public async Task Refresh()
        {
            try
            {
                IsRefreshing = true;
                // Without cached user data, the spinner is toggled on and off and the list is left
                // unchanged.
                if ( _userInfo != null)
                {
                    // ToList materializes the accounts, so later enumerations reuse the same
                    // objects instead of calling the service again.
                    var list = (await _walletService.GetAllUserBanking(_userInfo.UserId, SettingsService.AuthAccessToken)).ToList();

                    // Select is deferred: IsEditMode is set each time UserBankings is enumerated,
                    // not when it is assigned.
                    UserBankings = list.Select(x =>
                    {
                        x.IsEditMode = true;
                        return x;
                    });
                }
                // IsRefreshing is cleared on the success path and in both catch blocks, so the
                // spinner does not stay on after a handled error.
                IsRefreshing = false;
            }
            catch (ServiceAuthenticationException serviceAuthenticationException)
            {
                IsRefreshing = false;
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                IsRefreshing = false;
                // Other failures are only tracked; unlike the add screen, no alert is shown.
                Crashes.TrackError(e);
            }
        }

        private async Task DeleteBank(string id)
        {
            // id must be a decimal integer string, for example "42" becomes BankingId 42.
            // int.Parse throws on anything else, and this method has no handler. UserId relies on
            // Initialize having cached user data.
            _viewmodel = new RemoveBankingCommand
            {
                UserId = _userInfo.UserId,
                BankingId = int.Parse(id)
            };

            var pinModel = new PinModel
            {
                Title = "Enter PIN Code",
                NextCommand = async pin => await DeleteBankAsync(pin)
            };

            var parameter = new NavigationParameters();
            parameter.Add("data", pinModel);

            await NavigationService.NavigateAsync("PinView", parameter);
        }

        private async Task<bool> DeleteBankAsync(string pin)
        {
            try
            {
                // Guards against the PIN callback running before DeleteBank has created the
                // pending command.
                if (_viewmodel == null)
                {
                    await DialogService.ShowAlertAsync("Data is Null",
                                                       "Error Occurred",
                                                       "OK");
                    return false;
                }
                _viewmodel.Key = pin;
                
                var result = await _walletService.RemoveUserBanking(_viewmodel, SettingsService.AuthAccessToken);

                // Null means success. Only one back navigation happens here, compared with two
                // after adding an account.
                if (result == null)
                {
                    await DialogService.ShowAlertAsync("Data berhasil tersimpan.");
                    await NavigationService.GoBackAsync();
                    MessagingCenter.Send(this, "BankingDeleted", "");
                    return true;
                }

                await DialogService.ShowAlertAsync(result.Message);
            }
            catch (ServiceAuthenticationException serviceAuthenticationException)
            {
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                // Other errors are tracked but produce no alert, and the method returns false.
                Crashes.TrackError(e);
            }

            return false;
        }

        private async Task AddBank()
        {
            await NavigationService.NavigateAsync("AddBankingView");
        }
    }
}
