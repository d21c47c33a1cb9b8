/*
 * Lists the user's saved bank accounts in read-only form so one can be picked for a withdrawal.
 * Navigation starts Initialize, which caches the signed-in user and loads accounts through
 * Refresh. Picking an account passes the chosen UserBanking object, under the key data, to the
 * withdrawal request view. The add command opens the same add form as the list screen.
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
    public class SelectBankingViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults to false, matching the per-item IsEditMode that Refresh sets on each account.
        /// </summary>
        private       bool                _isEditMode;

        private readonly IWalletService _walletService;

        private       UserInfo            _userInfo;

        private       bool                _isRefreshing;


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

        public SelectBankingViewModel(IWalletService walletService, INavigationService navigationService, 
                                    ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            

            // Empty placeholder until the first Refresh replaces it.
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

        public ICommand SelectBankCommand
        {
            get
            {
                return new Command<UserBanking>(async (bank) =>
                {
                    await SelectBank(bank);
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
        /// Reloads the list, the same as RefreshCommand.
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

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Not awaited; Refresh catches its own errors.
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
                if ( _userInfo != null)
                {
                    // ToList materializes the accounts so the deferred Select below works on fixed
                    // objects.
                    var list = (await _walletService.GetAllUserBanking(_userInfo.UserId, SettingsService.AuthAccessToken)).ToList();

                    // Deferred Select: every enumeration of UserBankings sets IsEditMode to false
                    // on the same objects.
                    UserBankings = list.Select(x =>
                    {
                        x.IsEditMode = false;
                        return x;
                    });
                }
                // Cleared on the success path and in both catch blocks, so a failed load does not
                // leave the spinner running.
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
                // Other failures are only tracked, with no alert.
                Crashes.TrackError(e);
            }
        }

        private async Task AddBank()
        {
            await NavigationService.NavigateAsync("AddBankingView");
        }

        /// <summary>
        /// No null check: a null argument is passed on as the data parameter unchanged.
        /// </summary>
        private async Task SelectBank(UserBanking banking)
        {
            var param = new NavigationParameters();
            param.Add("data", banking);
            await NavigationService.NavigateAsync("RequestWithdrawalView", param);
        }
    }
}
