/*
 * Registers and unregisters this device with a notification hub named "mainnhub". It uses the
 * listen connection string, device token and subscription tags held by the settings service.
 * Registration takes two steps: a native registration supplies the platform handle, and the
 * template registration then reuses that handle with the same tags.
 */
#region References

using Syriria.Droid.Activities;
using Syriria.Droid.Services;
using Android.App;
using Android.Content;
using WindowsAzure.Messaging;
using Module.Core.Services.Notification;
using Module.Core.Services.Settings; using Microsoft.AppCenter.Crashes;

#endregion

[assembly: Xamarin.Forms.Dependency(typeof(NotificationService))]
namespace Syriria.Droid.Services
{
	public class NotificationService : INotificationService
	{
		public void RegisterForServerNotifications(ISettingsService settingsService)
		{
			try
			{
				var deviceToken = settingsService.DeviceToken;

				var context = MainActivity.Instance;

				// Register the template for the current device
				var hub = new NotificationHub("mainnhub", settingsService.ListenConnectionString, context);
				var reg = hub.Register(deviceToken, settingsService.NotificationSubscriptionTags.ToArray());
				var pnsHandle = reg.PNSHandle;
				var registration = hub.RegisterTemplate(pnsHandle, "defaultTemplate",
					Module.Core.GlobalSetting.FCMTemplateBody, settingsService.NotificationSubscriptionTags.ToArray());
			}
			catch (Java.Lang.Exception ex)
			{
				// Only Java exceptions are caught and reported to App Center, so any other
				// exception type propagates to the caller.
				Crashes.TrackError(new Java.Lang.Exception("Error registering device: " + ex.Message));
			}
		}

		public void UnregisterForServerNotifications(ISettingsService settingsService)
		{
			try
			{
				var deviceToken = settingsService.DeviceToken;

				var context = MainActivity.Instance;

				// Unregister the current device
				var hub = new NotificationHub("mainnhub", settingsService.ListenConnectionString, context);
				hub.Unregister();
			}
			catch (Java.Lang.Exception ex)
			{
				// Failures are recorded with the original message prefixed, and the method returns
				// normally.
				Crashes.TrackError(new Java.Lang.Exception("Error unregistering device: " + ex.Message));
			}
		}
	}
}
