using System;
using Module.Core.Exceptions;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Prism.DryIoc;

namespace Syriria
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// async void: nothing awaits this, so every exception is caught here and sent to App
        /// Center.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                base.OnStart();

                AppCenter.LogLevel = LogLevel.Verbose;
                AppCenter.Start("android=<android-app-secret>;" +
                      "ios=<ios-app-secret>",
                      typeof(Analytics), typeof(Crashes), typeof(Distribute));
                // Reports are sent without asking; the alert below only informs the user.
                Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);

                var hasCrashed = await Crashes.HasCrashedInLastSessionAsync();
                if (hasCrashed)
                {
                    await _dialogService.ShowAlertAsync("Mohon maaf atas ke tidak nyamanan anda. Laporan kerusakan akan kami kirim secara otomatis.");
                }

                // The platform does not call OnResume on first launch, so this connects the
                // messaging service at start too.
                OnResume();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override async void OnResume()
        {
            try
            {
                _settingsService.IsSignalRInitialized = false;
                await _signalRService.ConnectAsync();

                base.OnResume();
            }
            catch (LatestVersionException)
            {
                Console.WriteLine("There is nothing on app store");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
    }
}
