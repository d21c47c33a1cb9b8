using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Prism.Navigation;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Backs the screen shown after a bill payment failed; its only action is to close.
    /// </summary>
    public class BillPaymentFailedViewModel : BillResultViewModelBase
    {
        public BillPaymentFailedViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, settingsService, dialogService, userService)
        {
        }
    }
}
