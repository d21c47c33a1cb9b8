/*
 * View model for a page whose only action opens SettingsView; its four services are passed to
 * ViewModelBase.
 */
using Module.Core.Exceptions;
using Module.Core.Models.Menu;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syriria.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel(INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
        }

        /// <summary>
        /// A new Command is created on each read of this property, and each one opens SettingsView.
        /// </summary>
        public ICommand SettingsCommand => new Command(async () => await SettingsAsync());

        private async Task SettingsAsync()
        {
            await NavigationService.NavigateAsync("SettingsView");
        }
    }
}
