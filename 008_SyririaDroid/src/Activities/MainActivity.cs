/*
 * Starts the app on Android. The launcher activity records itself as the running instance, sets up
 * Xamarin.Forms, and then loads the shared App with AndroidInitializer, which registers the
 * Android services.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Module.Core.Services;
using Prism;
using Prism.Ioc;
using Syriria.Droid.Services;

namespace Syriria.Droid.Activities
{
    [Activity(Label = "Syriria", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity; the notification hub takes it as its context.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set before the app loads, so Instance is already available to code that runs during
            // loading.
            Instance = this;

            // Xamarin.Forms must be initialized before LoadApplication builds the shared App.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }
    }

    /// <summary>
    /// The Android services the shared code takes from the container.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One UpdateService instance answers every request for IUpdateService.
            containerRegistry.RegisterSingleton<IUpdateService, UpdateService>();
        }
    }
}
