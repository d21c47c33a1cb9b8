/*
 * Shows a QR record received through navigation as JSON text and allows editing only for
 * DirectOrdering records. OnNavigatedTo serializes the QRData into QrData and sets IsEditable.
 * EditCommand deserializes that same text back into a QRData and opens the order basket with it,
 * and BackCommand returns to the main view.
 */
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Newtonsoft.Json;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Core.ViewModels
{
    public class QRViewModel : ViewModelBase
    {
        public QRViewModel(
          INavigationService navigationService,
          ISettingsService settingsService,
          IDialogService dialogService,
          IUserService userService
      )
           : base(navigationService, dialogService, userService, settingsService)
        {
        }

        private string _qrData;
        private bool _isEditable;

        public string QrData
        {
            get => _qrData;
            set
            {
                _qrData = value;
                RaisePropertyChanged(() => QrData);
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                RaisePropertyChanged(() => IsEditable);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var data = parameters.GetValue<QRData>("data");

            if(data != null)
            {
                // Any other name, including SubscriptionPickup, leaves the record read-only.
                IsEditable = data.Name == "DirectOrdering";
                QrData = JsonConvert.SerializeObject(data);
            }
        }

        public System.Windows.Input.ICommand EditCommand
        {
            get => new Command(async () => await EditAsync());
        }

        public System.Windows.Input.ICommand BackCommand
        {
            get => new Command(async () => await NavigationService.NavigateAsync("/CustomNavigationView/MainView"));
        }

        private async Task EditAsync()
        {
            // QrData is both the shown text and the source of the edited record, so the basket
            // receives the record as it was serialized on arrival.
            var data = JsonConvert.DeserializeObject<QRData>(QrData);

            var param = new NavigationParameters();
            param.Add("data", data);

            // The path starts with "/", so the order basket opens on a fresh stack under the main
            // view.
            await NavigationService.NavigateAsync("/CustomNavigationView/MainView/OrderBasketView", param);
        }
    }
}
