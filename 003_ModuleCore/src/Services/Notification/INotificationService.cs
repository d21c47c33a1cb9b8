using Module.Core.Services.Settings;

namespace Module.Core.Services.Notification
{
    /// <summary>
    /// Signs the phone up for (or off) push notifications, with the device token, connection and
    /// tags kept in the settings.
    /// </summary>
    public interface INotificationService
    {
        void RegisterForServerNotifications(ISettingsService settingsService);

        void UnregisterForServerNotifications(ISettingsService settingsService);
    }
}
