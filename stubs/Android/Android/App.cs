// Stands in for Android.App from Mono.Android: the application context, activities and their lifecycle,
// services, pending intents, the notification manager and the manifest's components. ActivityThread is the part
// of Android that launches an activity on the main thread and passes on the lifecycle (home, back, return to the app).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        private static readonly Application App = new Application();

        public static Context Context => App;
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        public Intent Intent { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityThread.Finish(this);
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }

    /// <summary>
    /// Launches activities on the main looper and passes on the lifecycle as Android does: launch runs
    /// OnCreate, OnStart, OnResume; Home runs OnPause, OnStop; returning runs OnRestart, OnStart, OnResume;
    /// Back goes to the activity, which finishes when nothing handles it.
    /// </summary>
    public static class ActivityThread
    {
        private enum State
        {
            Resumed,
            Stopped,
            Destroyed
        }

        private static State _state = State.Destroyed;

        public static Activity CurrentActivity { get; private set; }

        public static bool IsResumed => CurrentActivity != null && _state == State.Resumed;

        public static bool IsFinished => CurrentActivity == null || _state == State.Destroyed;

        public static event EventHandler ActivityFinished;

        public static TActivity Launch<TActivity>(Bundle savedInstanceState = null) where TActivity : Activity, new()
        {
            return (TActivity)Launch(typeof(TActivity), savedInstanceState);
        }

        public static Activity Launch(Type activityType, Bundle savedInstanceState = null)
        {
            return Looper.MainLooper.Invoke(() =>
            {
                // Only one activity lives at a time here: launching a new one finishes the current
                // one, whereas Android keeps the previous activity on the back stack, paused and
                // stopped.
                if (CurrentActivity != null && _state != State.Destroyed)
                {
                    CurrentActivity.Finish();
                }
                var activity = (Activity)Activator.CreateInstance(activityType);
                // The activity gets a new intent that names only its class, with no action or
                // extras; on Android, Activity.Intent is the intent that started it, extras
                // included.
                activity.Intent = new Intent(Application.Context, activityType);
                CurrentActivity = activity;
                _state = State.Resumed;
                activity.PerformCreate(savedInstanceState);
                activity.PerformStart();
                activity.PerformResume();
                return activity;
            });
        }

        /// <summary>The user leaves the app (Home): the activity is paused and stopped.</summary>
        public static void Sleep()
        {
            Looper.MainLooper.Invoke(() =>
            {
                if (CurrentActivity == null || _state != State.Resumed)
                {
                    return;
                }
                _state = State.Stopped;
                CurrentActivity.PerformPause();
                CurrentActivity.PerformStop();
            });
        }

        /// <summary>The user returns to the app: the stopped activity is restarted and resumed.</summary>
        public static void Resume()
        {
            Looper.MainLooper.Invoke(() =>
            {
                if (CurrentActivity == null || _state != State.Stopped)
                {
                    return;
                }
                _state = State.Resumed;
                CurrentActivity.PerformRestart();
                CurrentActivity.PerformStart();
                CurrentActivity.PerformResume();
            });
        }

        /// <summary>The user presses Back.</summary>
        public static void Back()
        {
            Looper.MainLooper.Invoke(() =>
            {
                if (CurrentActivity != null && _state == State.Resumed)
                {
                    CurrentActivity.OnBackPressed();
                }
            });
        }

        internal static void Finish(Activity activity)
        {
            Looper.MainLooper.Post(() =>
            {
                if (activity != CurrentActivity || _state == State.Destroyed)
                {
                    return;
                }
                if (_state == State.Resumed)
                {
                    activity.PerformPause();
                    activity.PerformStop();
                }
                _state = State.Destroyed;
                activity.PerformDestroy();
                ActivityFinished?.Invoke(activity, EventArgs.Empty);
            });
        }
    }

    public class Service : Context
    {
    }

    /// <summary>The app's manifest: its components of a kind are the classes marked with that kind's attribute.</summary>
    internal static class Manifest
    {
        public static IEnumerable<Type> Components(Type baseType, Type attributeType)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException ex)
                    {
                        return ex.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t != baseType && t.GetCustomAttributes(attributeType, false).Length > 0);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The context and request code are ignored and every call gives a new object; Android
            // keys pending intents by request code and intent, so an equal request refers to the
            // same pending intent.
            return new PendingIntent(intent, flags);
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string ChannelId { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }
    }

    /// <summary>The status bar: notifications by id, a new one with the same id replacing the old.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private static readonly NotificationManager Instance = new NotificationManager();
        private static readonly Dictionary<int, Notification> Shown = new Dictionary<int, Notification>();

        public static event EventHandler<Notification> Notified;

        public static IReadOnlyDictionary<int, Notification> Active
        {
            get
            {
                lock (Shown)
                {
                    return new Dictionary<int, Notification>(Shown);
                }
            }
        }

        public static NotificationManager FromContext(Context context) => Instance;

        public void Notify(int id, Notification notification)
        {
            lock (Shown)
            {
                Shown[id] = notification;
            }
            Notified?.Invoke(this, notification);
        }

        public void Cancel(int id)
        {
            lock (Shown)
            {
                Shown.Remove(id);
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
        UiMode = 512,
        ScreenLayout = 256,
        SmallestScreenSize = 2048
    }
}
