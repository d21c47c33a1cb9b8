/*
 * Drives a camera QR scanner page. Whenever the page is set active, the camera permission status
 * is read into HasAccess; RequestCameraAccessCommand asks for the permission and then reads it
 * again. Each scan result pauses scanning and is parsed on the main thread from JSON into QRData.
 * It is then routed by its Name: DirectOrdering goes to payment details, and SubscriptionPickup
 * goes to the pickup page only for users whose roles include "mcverified". TestCommand builds a
 * DirectOrdering record from the entered order id and sends it down the same route.
 */
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Newtonsoft.Json;
using Prism;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Module.Core.ViewModels
{
    public class QRScanViewModel : ViewModelBase, IActiveAware
    {
        public QRScanViewModel(
           INavigationService navigationService,
           ISettingsService settingsService,
           IDialogService dialogService,
           IUserService userService
       )
            : base(navigationService, dialogService, userService, settingsService)
        {
            _orderId = new ValidatableObject<string>();

            // The handler is attached once. IsActive raises the event only when it is set to true,
            // so the permission check runs each time the page becomes active and not when it is
            // left.
            IsActiveChanged += async (s, e) => await QRScanViewModel_IsActiveChanged(s, e);
        }

        private async Task QRScanViewModel_IsActiveChanged(object sender, EventArgs e)
        {
            await CheckCameraAccess();
        }

        private bool _isActive;
        private ValidatableObject<string> _orderId;
        private bool _hasAccess;
        private string _barcode;

        public ValidatableObject<string> OrderId
        {
            get => _orderId; set
            {
                _orderId = value; RaisePropertyChanged(() => OrderId);
            }
        }

        public bool HasAccess
        {
            get => _hasAccess; set
            {
                _hasAccess = value; RaisePropertyChanged(() => HasAccess);
            }
        }

        public string Barcode
        {
            get => _barcode;
            set
            {
                _barcode = value; RaisePropertyChanged(() => Barcode);
            }
        }
        /// <summary>
        /// Starts true so the scanner analyses frames as soon as the page shows; Scan turns it off
        /// while a result is handled.
        /// </summary>
        private bool _isAnalyzing = true;

        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                _isAnalyzing = value; RaisePropertyChanged(() => IsAnalyzing);
            }
        }

        /// <summary>
        /// Starts true for the same reason and is paused and resumed together with IsAnalyzing.
        /// </summary>
        private bool _isScanning = true;

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value; RaisePropertyChanged(() => IsScanning);
            }
        }

        public bool IsLocal => false;

        public System.Windows.Input.ICommand ScanCommand
        {
            // Exceptions thrown while starting Scan are reported to App Center instead of leaving
            // the command.
            get => new Command<ZXing.Result>((result) =>
            {
                try
                {
                    Scan(result);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            });
        }

        public System.Windows.Input.ICommand RequestCameraAccessCommand
        {
            get => new Command(async () => await RequestCameraAccess());
        }

        public System.Windows.Input.ICommand TestCommand
        {
            get => new Command(async () => await Test());
        }

        public System.Windows.Input.ICommand CloseCommand
        {
            get => new Command(async () => await CloseAsync());
        }

        public void Scan(ZXing.Result result)
        {
            // BeginInvokeOnMainThread only queues the work below. The two flags are set back to
            // true at its end, once the barcode has been processed.
            IsAnalyzing = false;
            IsScanning = false;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null result only turns scanning back on.
                if (result != null)
                {
                    Barcode = result.Text;

                    try
                    {
                        // Text that is not valid JSON for QRData shows the info alert. Any other
                        // failure is only reported to App Center.
                        var data = JsonConvert.DeserializeObject<QRData>(Barcode);
                        await ProcessData(data);
                    }
                    catch (JsonException)
                    {
                        await DialogService.ShowAlertAsync("Selain QR Syriria, App ini belum supported.", "Info", "Ok");
                    }
                    catch (Exception ex)
                    {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }

                IsAnalyzing = true;
                IsScanning = true;
            });
        }

        /// <summary>
        /// Both handled names pass the whole QRData under "data", and names other than these two
        /// are ignored without a message. The leading "/" makes Prism treat each target as an
        /// absolute path, replacing the navigation stack.
        /// </summary>
        private async Task ProcessData(QRData data)
        {
            if (data.Name == "DirectOrdering")
            {
                var param = new NavigationParameters();
                param.Add("data", data);
                await NavigationService.NavigateAsync("/CustomNavigationView/MainView/PaymentDetailsView", param);
            }
            else if (data.Name == "SubscriptionPickup")            {                 if (SettingsService.AuthData.Roles.Contains("mcverified"))                 {                     var param = new NavigationParameters();                     param.Add("data", data);                     await NavigationService.NavigateAsync("/CustomNavigationView/MainView/SubscriptionPickingUpView", param);                 }                 else                 {                     await DialogService.ShowAlertAsync("Mohon maaf anda tidak dapat memproses QR ini. Role anda tidak valid.");                 }            }
        }

        private async Task RequestCameraAccess()
        {
            // The status is read again whatever the user answers, so HasAccess matches the final
            // permission state.
            await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            await CheckCameraAccess();
        }

        private async Task CheckCameraAccess()
        {
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            HasAccess = status == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
        }


        /// <summary>
        /// Lets an order id typed into OrderId be processed without the camera, always as
        /// DirectOrdering.
        /// </summary>
        private async Task Test()
        {
            var data = new QRData
            {
                Data = _orderId.Value,
                Name = "DirectOrdering",
            };

            await ProcessData(data);
        }

        private async Task CloseAsync()
        {
            // Absolute navigation returns to the main view as a fresh stack.
            await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
        }

        /// <summary>
        /// Setting false raises PropertyChanged but not IsActiveChanged.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                RaisePropertyChanged(() => IsActive);
                if (IsActiveChanged != null)
                    if (IsActive)
                        IsActiveChanged.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsActiveChanged;
    }
}
