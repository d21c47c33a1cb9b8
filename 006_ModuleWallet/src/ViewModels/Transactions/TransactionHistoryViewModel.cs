/*
 * Keeps a user's wallet transaction list, newest first, and reloads it each time Prism marks the
 * view model active through IActiveAware, as well as on RefreshCommand. The constructor subscribes
 * to its own IsActiveChanged event. The handler copies AuthData into _userInfo and then calls
 * Refresh, so Refresh loads nothing until a first activation has supplied a user. Selecting an
 * entry navigates to the details page, passing the transaction id.
 */
using Microsoft.AppCenter.Crashes;
using Module.Core.Exceptions;
using Module.Core.Models.User;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Prism;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Transactions
{
    public class TransactionHistoryViewModel : ViewModelBase, IActiveAware
    {
        private readonly IWalletService _walletService;
        private UserInfo _userInfo;

        public event EventHandler IsActiveChanged;

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
                // Raised on every assignment of true, even when already active, and never on
                // false, so each activation triggers a reload.
                if (IsActiveChanged != null && IsActive == true)
                {
                    IsActiveChanged(this, EventArgs.Empty);
                }
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public TransactionHistoryViewModel(
           IWalletService walletService,
           INavigationService navigationService,
           ISettingsService settingsService,
           IDialogService dialogService,
           IUserService userService)
           : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            // The async lambda is not awaited by whoever raises the event. Refresh catches its own
            // exceptions.
            IsActiveChanged += async (s, e) => await TransactionHistoryViewModel_IsActiveChanged(s, e);
            // Starts as an empty collection so bindings have a list before the first load. Refresh
            // later replaces it with a sorted List rather than filling this collection.
            _transactionHistories = new ObservableCollection<Transaction>();
        }

        private async Task TransactionHistoryViewModel_IsActiveChanged(object sender, EventArgs e)
        {
            _userInfo = SettingsService.AuthData;
            await Refresh();
        }

        private IEnumerable<Transaction> _transactionHistories;
        public IEnumerable<Transaction> TransactionHistories
        {
            get => _transactionHistories;
            set
            {
                _transactionHistories = value;
                RaisePropertyChanged(() => TransactionHistories);
            }
        }

        public ICommand RefreshCommand => new Command(async () => await Refresh());
        public ICommand ViewTransactionDetailsCommand => new Command<string>(async id => await ViewTransactionDetails(id));

        public async Task Refresh()
        {
            try
            {
                IsRefreshing = true;

                // Before the first activation _userInfo is null, so a refresh then only toggles
                // IsRefreshing.
                if (_userInfo != null)
                {
                    var result = await _walletService.GetWalletHistory(_userInfo.UserId, SettingsService.AuthAccessToken);
                    var lstTrans = result.ToList();

                    // An empty result leaves the previous list on screen instead of clearing it.
                    if (lstTrans.Any())
                    {
                        // Comparing b to a sorts in descending order, so a 10:00 entry comes
                        // before a 09:00 one.
                        lstTrans.Sort((a, b) => { return b.TransactionTime.CompareTo(a.TransactionTime); });
                        TransactionHistories = lstTrans;
                    }
                }

                IsRefreshing = false;
            }
            catch (ServiceAuthenticationException)
            {
                // Each catch also clears IsRefreshing, since the exception skips the reset in the
                // try block.
                IsRefreshing = false;
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                IsRefreshing = false;
                Crashes.TrackError(ex);
            }
        }

        private async Task ViewTransactionDetails(string id)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("data", id);

            await NavigationService.NavigateAsync("TransactionHistoryDetailsView", parameters);
        }
    }
}
