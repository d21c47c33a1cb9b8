/*
 * View model with no members of its own; it only hands its four services to ViewModelBase, so all
 * its behavior comes from that base.
 */
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;

namespace Syriria.ViewModels
{
    public class MessageViewModel : ViewModelBase
    {
        public MessageViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }
    }
}
