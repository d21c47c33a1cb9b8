/*
 * Registers the shared views with Prism's container for navigation, each paired with its view
 * model, so navigating to a view's name creates the view and its view model together.
 * OnInitialized is empty, so the module contributes registrations only and does no work at
 * startup.
 */
using Module.Core.ViewModels;
using Module.Core.ViewModels.Maps;
using Module.Core.Views;
using Module.Core.Views.Maps;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Core
{
    /// <summary>
    /// Prism module for the shared screens: the navigation root, the PIN pad, code verification,
    /// QR scan and display, web pages and the map screens.
    /// </summary>
    public class CoreModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // CustomNavigationView is registered without a view model type.
            containerRegistry.RegisterForNavigation<CustomNavigationView>();
            containerRegistry.RegisterForNavigation<PinView, PinViewModel>();
            containerRegistry.RegisterForNavigation<DeviceVerificationView, DeviceVerificationViewModel>();
            containerRegistry.RegisterForNavigation<QRScanView, QRScanViewModel>();
            containerRegistry.RegisterForNavigation<QRView, QRViewModel>();
            containerRegistry.RegisterForNavigation<UnderConstructionView, UnderConstructionViewModel>();
            // WebView here resolves to the type from Module.Core.Views, since Xamarin.Forms is not
            // imported in this file; the navigation name is still "WebView".
            containerRegistry.RegisterForNavigation<WebView, WebViewModel>();
            containerRegistry.RegisterForNavigation<NearbyMCPView, NearbyMCPViewModel>();
            containerRegistry.RegisterForNavigation<NearbyMPView, NearbyMPViewModel>();
            containerRegistry.RegisterForNavigation<SearchLocationView, SearchLocationViewModel>();
            containerRegistry.RegisterForNavigation<SelectLocationView, SelectLocationViewModel>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
