using Microsoft.AppCenter.Crashes;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Lists the device contacts that have a phone number. The picked number is sent as
    /// "SelectPhoneNumber" from this view model, which BillerMobileView listens for, and the page
    /// closes.
    /// </summary>
    public class ContactViewModel : ViewModelBase
    {
        private IEnumerable<Contact> _contacts;
        public IEnumerable<Contact> Contacts
        {
            get => _contacts;
            set
            {
                _contacts = value;
                RaisePropertyChanged(() => Contacts);
            }
        }

        public ContactViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
        }

        public ICommand SelectContactCommand => new Command<string>(async (phone) =>
        {
            MessagingCenter.Send(this, "SelectPhoneNumber", phone);
            await NavigationService.GoBackAsync();
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited, so the page shows while the contacts load.
            Initialize();
        }

        private async Task Initialize()
        {
            try
            {
                IsBusy = true;
                // Only contacts with a number can be picked; the template sends the first one.
                var contacts = await Xamarin.Essentials.Contacts.GetAllAsync();
                Contacts = contacts.Where(x => x.Phones != null && x.Phones.Any()).ToList();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
