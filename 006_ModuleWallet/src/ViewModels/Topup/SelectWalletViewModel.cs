/*
 * Lists the top-up wallet groups for the signed-in user and passes the chosen group's methods to
 * SelectMethodView. The groups come from TopupData.Fetch for the user's phone number, converted by
 * BackToIdPhoneExtensions, and are rebuilt on every visit to the page.
 */
using Module.Core.Extensions;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Wallet.Data;
using Module.Wallet.Models.Topup;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Topup
{
    public class SelectWalletViewModel : ViewModelBase
    {
        private IEnumerable<TopupGroup> _group;
        public SelectWalletViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }
        public IEnumerable<TopupGroup> Group
        {
            get { return _group; }
            set { _group = value; RaisePropertyChanged(() => Group); }
        }
        #region -----Overrides-----

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Skip(1) leaves out the first group that Fetch returns. This line needs AuthData and
            // its PhoneNumber to be set.
            Group = TopupData.Fetch(this.SettingsService.AuthData.PhoneNumber.BackToIdPhoneExtensions()).Skip(1);
        }

        #endregion
        #region -----Commands-----

        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        /// <summary>
        /// The parameter must be a TopupGroup. Its Methods go under "data", which
        /// SelectMethodViewModel reads back as a List&lt;TopupMethod&gt;.
        /// </summary>
        public ICommand NavigateCommand => new Command<object>(async (data) =>
        {
            var input = (TopupGroup)data;
            var navigationParameter = new NavigationParameters();
            navigationParameter.Add("data", input.Methods);
            await NavigationService.NavigateAsync("SelectMethodView", navigationParameter);
        });

        #endregion

        private async Task CloseAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }

}
