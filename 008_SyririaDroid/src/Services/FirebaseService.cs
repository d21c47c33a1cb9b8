/*
 * Receives Firebase Cloud Messaging events and forwards them to both the Android notification tray
 * and the running Forms UI. Each incoming message is reduced to a title and body, taken from the
 * notification payload when there is one and otherwise from the data keys. It is then shown as a
 * local notification and passed to the main page. New registration tokens go to the same main
 * page, which gets them only when it is a CustomNavigationView.
 */
#region References

using Firebase.Messaging;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Support.V4.App;
using Firebase.Iid;
using Module.Core;
using Firebase;
using System.Linq;
using Module.Core.Views;
using Syriria.Droid.Activities;
using Module.Core.ViewModels;
using Prism;

#endregion

namespace Syriria.Droid.Services
{
	[Service]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class FirebaseService : FirebaseMessagingService
	{
		public override void OnMessageReceived(RemoteMessage message)
		{
			base.OnMessageReceived(message);

			var body = string.Empty;
			var title = string.Empty;
			if (message.GetNotification() != null)
			{
				body = message.GetNotification().Body;
				title = message.GetNotification().Title;
			}
			else
			{
				// Data-only messages must carry both "title" and "message" keys, because First
				// throws InvalidOperationException when a key is absent.
				title = message.Data.Where(x => x.Key == "title").First().Value;
				body = message.Data.Where(x => x.Key == "message").First().Value;
			}

			// Firebase message
			SendLocalNotification(title, body);
			SendMessageToMainPage(title, body);
		}

		public override void OnNewToken(string token)
		{
			SendRegistrationToServer(token);
		}

		private void SendLocalNotification(string title, string body)
		{
			var intent = new Intent(this, typeof(MainActivity));
			intent.AddFlags(ActivityFlags.ClearTop);
			intent.PutExtra("message", body);

			// OneShot lets the pending intent be sent only once, so tapping the notification opens
			// MainActivity with the "message" extra a single time.
			var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

			var notificationBuilder = new NotificationCompat.Builder(this, GlobalSetting.NotificationChannelName)
				.SetContentTitle(title)
				.SetSmallIcon(Resource.Drawable.ic_stat_ic_notification)
				.SetContentText(body)
				.SetAutoCancel(true)
				.SetShowWhen(true)
				.SetPriority(NotificationCompat.PriorityHigh)
				.SetVisibility(NotificationCompat.VisibilityPublic)
				.SetDefaults((int)NotificationDefaults.Vibrate | (int)NotificationDefaults.Sound)
				.SetContentIntent(pendingIntent);

			// Notification channels apply from API level 26 on, so the channel id is set only
			// there.
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				notificationBuilder.SetChannelId(GlobalSetting.NotificationChannelName);
			}

			var notificationManager = Android.App.NotificationManager.FromContext(this);
			// The fixed id 0 makes each new message replace the previous notification instead of
			// stacking beside it.
			notificationManager.Notify(0, notificationBuilder.Build());
		}

		private void SendMessageToMainPage(string title, string body)
		{
			// Messages and tokens reach the UI only when an app runs and its main page is a
			// CustomNavigationView. Otherwise they are dropped.
			if (Xamarin.Forms.Application.Current?.MainPage is CustomNavigationView customShell)
			{
				customShell.AddMessage(title, body);
			}
		}

		private void SendRegistrationToServer(string token)
		{
			if (Xamarin.Forms.Application.Current?.MainPage is CustomNavigationView customShell)
			{
				customShell.UpdateDeviceToken(token);
			}
		}
	}
}
