using Module.Core.Services.Settings;
using Xamarin.Forms;

namespace Module.Core.Views
{
    /// <summary>
    /// Navigation page at the root of the app's absolute routes ("/CustomNavigationView/..."). The
    /// Android push service hands it incoming messages and new device tokens.
    /// </summary>
    public class CustomNavigationView : NavigationPage
    {
        private readonly ISettingsService _settingsService;

        public CustomNavigationView(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// Shows a pushed message to the user over the current page.
        /// </summary>
        public void AddMessage(string title, string body)
        {
            Device.BeginInvokeOnMainThread(async () => await DisplayAlert(title, body, "OK"));
        }

        /// <summary>
        /// Keeps the device token, which the notification service registers with the server.
        /// </summary>
        public void UpdateDeviceToken(string token)
        {
            _settingsService.DeviceToken = token;
        }
    }
}
