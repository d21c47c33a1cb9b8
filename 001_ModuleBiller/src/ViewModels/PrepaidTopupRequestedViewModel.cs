using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Prism.Navigation;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Backs the screen shown once a prepaid top-up has been requested; its only action is to close.
    /// </summary>
    public class PrepaidTopupRequestedViewModel : BillResultViewModelBase
    {
        public PrepaidTopupRequestedViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, settingsService, dialogService, userService)
        {
        }
    }
}
