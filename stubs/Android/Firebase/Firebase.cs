// Stands in for Firebase (Xamarin.Firebase.Messaging / .Iid bindings): the app's messaging service receives a
// new device token and incoming messages. Deliver* hand them to every [Service] class deriving from
// FirebaseMessagingService, on a worker thread as Firebase does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            Data = data ?? new Dictionary<string, string>();
            _notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>This device's registration token, made once per run.</summary>
        public static string DeviceToken { get; } = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        /// <summary>Firebase hands the app its device token (first start, or a refresh).</summary>
        public static System.Threading.Tasks.Task DeliverNewToken() => Deliver(service => service.OnNewToken(DeviceToken));

        /// <summary>A push message arrives for this device.</summary>
        public static System.Threading.Tasks.Task DeliverMessage(RemoteMessage message) => Deliver(service => service.OnMessageReceived(message));

        private static System.Threading.Tasks.Task Deliver(Action<FirebaseMessagingService> call)
        {
            var operation = Looper.MainLooper.BeginOperation();
            return System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    foreach (var type in Android.App.Manifest.Components(typeof(FirebaseMessagingService), typeof(Android.App.ServiceAttribute)))
                    {
                        call((FirebaseMessagingService)Activator.CreateInstance(type));
                    }
                }
                catch (Exception ex)
                {
                    Looper.Report(ex);
                }
                finally
                {
                    operation.Dispose();
                }
            });
        }
    }
}
