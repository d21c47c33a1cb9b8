using System;

using Syriria.Views;
using Syriria.ViewModels;

using Xamarin.Forms;

using Prism;
using Prism.Ioc;
using Prism.DryIoc;
using Prism.Modularity;

using Module.Core;
using Module.Core.Services;
using Module.Core.Services.Dialog;
using Module.Core.Services.Location;
using Module.Core.Services.Settings;
using Module.Core.Services.SignalRHub;

using Module.Biller;

using Module.Catalog;

using Module.Identity;
using Module.Identity.Services;

using Module.Ordering;

using Module.Wallet;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter.Crashes;

namespace Syriria
{
    public partial class App : PrismApplication
    {
        ISettingsService _settingsService;
        IIdentityService _identityService;
        IDialogService _dialogService;
        IUpdateService _updateService;
        ILocationService _locationService;
        INavigationService _navigationService;
        ISignalRService _signalRService;

        public App() : this(null) { }
        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<CoreModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<CatalogModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<IdentityModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<WalletModule>(InitializationMode.WhenAvailable);

            moduleCatalog.AddModule<BillerModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<OrderingModule>(InitializationMode.WhenAvailable);
        }

        /// <summary>
        /// async void: exceptions escaping the awaited navigation would not reach the caller, so
        /// everything is wrapped and reported to App Center instead of crashing startup.
        /// </summary>
        protected override async void OnInitialized()
        {
            try
            {
                Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

                InitializeComponent();

                _dialogService = Container.Resolve<IDialogService>();
                _settingsService = Container.Resolve<ISettingsService>();
                _identityService = Container.Resolve<IIdentityService>();

                _locationService = Container.Resolve<ILocationService>();

                // Reset on every launch so the flag never carries over as true from a previous
                // session before a fresh hub connection is made.
                _settingsService.IsSignalRInitialized = false;

                // Any platform other than Android or iOS leaves ClientId and ClientSecret
                // unchanged.
                if (Device.RuntimePlatform == "Android")
                {
                    _settingsService.ClientId = "tpxamarin";
                    _settingsService.ClientSecret = "secret";
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    _settingsService.ClientId = "tpxamarinios";
                    _settingsService.ClientSecret = "secret";
                }

                _navigationService = Container.Resolve<INavigationService>();

                _signalRService = Container.Resolve<ISignalRService>();

                await InitializeNavigation();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        async Task InitializeNavigation()
        {
            // A null or empty stored access token sends the user to sign-in; any non-empty token
            // is taken as signed in, without checking here whether it is still valid.
            if (string.IsNullOrEmpty(_settingsService.AuthAccessToken))
            {
                // The leading slash resets the navigation stack, so Back cannot return to a page
                // from before this one.
                await _navigationService.NavigateAsync("/CustomNavigationView/AuthView");
            }
            else
            {
                var result = await _navigationService.NavigateAsync("/CustomNavigationView/MainView");
                // A failed navigation to the main screen is rethrown so the catch in OnInitialized
                // reports it; a failed sign-in navigation is ignored.
                if (!result.Success)
                {
                    throw result.Exception;
                }
            }
        }

        protected override async void OnSleep()
        {
            // Handle when your app sleeps
            try
            {
                // Cleared before disconnecting so the flag is already false even if
                // DisconnectAsync throws.
                _settingsService.IsSignalRInitialized = false;

                await _signalRService.DisconnectAsync();

                // Runs only after a successful disconnect; if DisconnectAsync throws, the error is
                // reported and base.OnSleep is skipped.
                base.OnSleep();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        /// <summary>
        /// Every page named in a navigation URI must be registered here or in a module, or
        /// NavigateAsync fails.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register any app services here that then can be injected.
            containerRegistry.RegisterForNavigation<MainView, MainViewModel>();

            containerRegistry.RegisterForNavigation<HomeView, HomeViewModel>();
            containerRegistry.RegisterForNavigation<MessageView, MessageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsView, SettingsViewModel>();
        }
    }
}
