/*
 * Supplies a placeholder page with only the navigation, dialog, user and settings services held by
 * the base class.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;

namespace Module.Core.ViewModels
{
    public class UnderConstructionViewModel : ViewModelBase
    {
        public UnderConstructionViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService
        )
            : base(navigationService, dialogService, userService, settingsService)
        {
        }
    }
}
