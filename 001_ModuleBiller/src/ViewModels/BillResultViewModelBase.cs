using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Backs a screen that ends a bill payment; its only action is to close.
    /// </summary>
    public abstract class BillResultViewModelBase : ViewModelBase
    {
        protected BillResultViewModelBase(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public ICommand CloseCommand => new Command(async () => await CloseAsync());
        private async Task CloseAsync()
        {
            // Goes to the root page, so the PIN and processing screens are cleared from the stack.
            await NavigationService.GoBackToRootAsync();
        }
    }
}
