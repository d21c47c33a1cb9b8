/*
 * Shows the top-up methods of one wallet group and opens the instructions for the chosen one. The
 * list arrives as the "data" parameter sent by SelectWalletViewModel, and tapping a method sends
 * its TopupStep on to InstructionView under the same key.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Wallet.Models.Topup;
using Prism.Navigation;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Topup
{
    public class SelectMethodViewModel : ViewModelBase
    {
        private IEnumerable<TopupMethod> _methods;
        public SelectMethodViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }

        #region -----Commands-----

        public ICommand NavigateCommand => new Command<object>(async (data) =>
        {
            // The command parameter must be a TopupMethod: another type fails the cast, and null
            // fails when TopupStep is read.
            var input = (TopupMethod)data;
            var navigationParameter = new NavigationParameters();
            navigationParameter.Add("data", input.TopupStep);
            await NavigationService.NavigateAsync("InstructionView", navigationParameter);
        });

        #endregion

        public IEnumerable<TopupMethod> Methods
        {
            get { return _methods; }
            set { _methods = value; RaisePropertyChanged(() => Methods); }
        }
        #region -----Overrides-----

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The list is read as List<TopupMethod>; when it is absent, Methods keeps whatever it
            // held before.
            var parameter = parameters.GetValue<List<TopupMethod>>("data");
            if (parameter != null)
            {
                this.Methods = parameter;
            }
        }
        #endregion
    }

}
