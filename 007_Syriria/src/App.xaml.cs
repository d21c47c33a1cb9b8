/*
 * Boots a Prism application on DryIoc and wires its services, modules and lifecycle. RegisterTypes
 * and ConfigureModuleCatalog fill the container first; OnInitialized then resolves the shared
 * singletons, sets per-platform client credentials and navigates by login state. OnStart starts
 * App Center and then calls OnResume itself, so the SignalR connection opens at launch, closes in
 * OnSleep and reopens in OnResume. Exceptions in every lifecycle handler are caught and sent to
 * Crashes.TrackError rather than ending the process.
 */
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
using Module.Core.Services.RequestProvider;
using Module.Core.Services.User;
using Module.Core.Services.Google;
using Module.Core.Services.News;
using Module.Core.Services.Infrastructure;
using Module.Core.Exceptions;

using Module.Biller;
using Module.Biller.Services;

using Module.Catalog;
using Module.Catalog.Services;

using Module.Identity;
using Module.Identity.Services;
using Module.Identity.InjectedServices;

using Module.Ordering;
using Module.Ordering.Services;

using Module.Wallet;
using Module.Wallet.Services;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;

namespace Syriria
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Resolved from the container in OnInitialized; because these services are registered as
        /// singletons, changes made here are seen by every consumer.
        /// </summary>
        ISettingsService _settingsService;
        IIdentityService _identityService;
        IDialogService _dialogService;
        IUpdateService _updateService;
        ILocationService _locationService;
        INavigationService _navigationService;
        ISignalRService _signalRService;

        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */

        public App() : this(null) { }
        /// <summary>
        /// A null initializer means no platform-specific types are added to the container before
        /// RegisterTypes runs.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Every module uses WhenAvailable, so each is initialized during application startup
        /// rather than waiting for an explicit load call.
        /// </summary>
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
        /// The method is async void, so nothing awaits it. The try block still catches exceptions
        /// thrown after the await on InitializeNavigation, including the one rethrown there on a
        /// failed MainView navigation.
        /// </summary>
        protected override async void OnInitialized()
        {
            try
            {
                // Makes the Android window resize when the soft keyboard opens, so focused inputs
                // stay visible.
                Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

                InitializeComponent();

                // These resolves depend on RegisterTypes having run first; an unregistered
                // interface would throw here and end up in the catch below.
                _dialogService = Container.Resolve<IDialogService>();
                _settingsService = Container.Resolve<ISettingsService>();
                _identityService = Container.Resolve<IIdentityService>();

                _locationService = Container.Resolve<ILocationService>();

                // Resetting the flag before any connection attempt means no earlier SignalR state
                // is treated as live.
                _settingsService.IsSignalRInitialized = false;

                // Client credentials depend on the runtime platform. On any platform other than
                // Android or iOS, neither branch runs and the settings keep whatever values they
                // already held.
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

        /// <summary>
        /// An empty or null stored access token sends the user to AuthView; otherwise MainView is
        /// opened. Both start with a leading slash, so each replaces the whole navigation stack.
        /// </summary>
        async Task InitializeNavigation()
        {
            if (string.IsNullOrEmpty(_settingsService.AuthAccessToken))
            {
                await _navigationService.NavigateAsync("/CustomNavigationView/AuthView");
            }
            else
            {
                var result = await _navigationService.NavigateAsync("/CustomNavigationView/MainView");
                // Only the MainView result is checked. A failure is rethrown so the caller's catch
                // reports it, while an AuthView failure passes silently.
                if (!result.Success)
                {
                    throw result.Exception;
                }
            }
        }

        /// <summary>
        /// Marks SignalR as uninitialized before disconnecting. If DisconnectAsync throws,
        /// base.OnSleep is skipped and the error is only tracked.
        /// </summary>
        protected override async void OnSleep()
        {
            // Handle when your app sleeps
            try
            {
                _settingsService.IsSignalRInitialized = false;

                await _signalRService.DisconnectAsync();

                base.OnSleep();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override async void OnStart()
        {
            try
            {
                base.OnStart();

                AppCenter.LogLevel = LogLevel.Verbose;
                // Analytics, Crashes and Distribute are all started here, so crash queries and
                // reporting below depend on this call running first.
                AppCenter.Start("android=<android-app-secret>;" +
                      "ios=<ios-app-secret>",
                      typeof(Analytics), typeof(Crashes), typeof(Distribute));
                // AlwaysSend lets crash reports upload without prompting the user each time.
                Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);

                // When the previous session ended in a crash, an alert is shown before the
                // connection step.
                var hasCrashed = await Crashes.HasCrashedInLastSessionAsync();
                if (hasCrashed)
                {
                    await _dialogService.ShowAlertAsync("Mohon maaf atas ke tidak nyamanan anda. Laporan kerusakan akan kami kirim secara otomatis.");
                }

                // Calling OnResume here opens the SignalR connection at launch.
                OnResume();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Each resume clears the initialized flag and reconnects. An exception from ConnectAsync
        /// skips base.OnResume.
        /// </summary>
        protected override async void OnResume()
        {
            // Handle when your app resumes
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

        /// <summary>
        /// Registrations here must exist before OnInitialized resolves them.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry container)
        {
            // This cast requires the DryIoc extension and throws InvalidCastException with any
            // other container. The container then registers itself, so services can take the raw
            // DryIoc container as a dependency.
            var containerExtension = (DryIocContainerExtension)container;
            containerExtension.Instance.UseInstance(containerExtension.Instance);

            // Registered under an explicit key so navigation URIs can name it as "NavigationPage".
            container.RegisterForNavigation<NavigationPage>("NavigationPage");

            // Register any app services here that then can be injected.
            container.RegisterForNavigation<MainView, MainViewModel>();

            // Each view is paired with its view model, so navigating to the view name also creates
            // and binds its view model.
            container.RegisterForNavigation<HomeView, HomeViewModel>();
            container.RegisterForNavigation<MessageView, MessageViewModel>();
            container.RegisterForNavigation<SettingsView, SettingsViewModel>();

            // The helpers below register every service as a singleton, so each interface resolves
            // to one shared instance for the life of the container.
            RegisterModuleCoreServices(container);
            RegisterModuleIdentityServices(container);
            RegisterModuleWalletServices(container);
            RegisterModuleOrderingServices(container);
            RegisterModuleCatalogServices(container);
            RegisterModuleBillerServices(container);
        }

        void RegisterModuleCoreServices(IContainerRegistry containerRegistry)
        {
            // Settings is shared by navigation, SignalR and identity code, so one instance keeps
            // the token and client credentials consistent between them.
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<IRequestProvider, RequestProvider>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.RegisterSingleton<IUserService, UserService>();
            containerRegistry.RegisterSingleton<ILocationService, LocationService>();
            containerRegistry.RegisterSingleton<IGoogleMapsApiService, GoogleMapsApiService>();
            containerRegistry.RegisterSingleton<INewsService, NewsService>();
            containerRegistry.RegisterSingleton<IInfrastructureService, InfrastructureService>();
            containerRegistry.RegisterSingleton<ISignalRService, SignalRService>();
        }

        void RegisterModuleIdentityServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IIdentityService, IdentityService>();
        }

        void RegisterModuleWalletServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IWalletService, WalletService>();
        }

        void RegisterModuleOrderingServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IOrderingService, OrderingService>();
            // The ordering module registers two services; the other modules below register one
            // each.
            containerRegistry.RegisterSingleton<IMCService, MCService>();
        }

        void RegisterModuleCatalogServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ICatalogService, CatalogService>();
        }

        void RegisterModuleBillerServices(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IBillerService, BillerService>();
        }
    }
}
