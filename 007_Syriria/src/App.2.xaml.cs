using Prism;
using Prism.DryIoc;
using Module.Identity.Views;
using Module.Core.Base;
using Module.Wallet.Views;
using Prism.Ioc;
using Module.Ordering.Views;
using Module.Catalog.Views;
using Module.Core;
using Module.Biller.Views;
using Module.Identity.InjectedServices;
using Syriria.Views;

namespace Syriria
{
    public partial class App
    {
        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */

        public App() : this(null) {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void OnInitialized()
        {
            InitializeComponent();

            // LoginView must be registered by the identity module, or navigation fails at
            // start-up.
            NavigationService.NavigateAsync($"{nameof(LoginView)}");
        }

        protected override void RegisterTypes(IContainerRegistry container)
        {
            // This cast only succeeds while the app derives from the DryIoc flavour of
            // PrismApplication.
            var containerExtension = (DryIocContainerExtension)container;
            // Registers the DryIoc container as an instance of itself so services can take the
            // container as a dependency.
            containerExtension.Instance.UseInstance(containerExtension.Instance);

            container.RegisterForNavigation<NavigationPage>("NavigationPage");
            container.RegisterForNavigation<MasterDetailView, MasterDetailViewModel>("MasterDetailView");
            // The key must match nameof(HomeView) so string-based navigation finds this page.
            container.RegisterForNavigation<HomeView>($"{nameof(HomeView)}");

            RegisterModuleCoreServices(container);
            RegisterModuleIdentityServices(container);
            RegisterModuleWalletServices(container);
            RegisterModuleOrderingServices(container);
            RegisterModuleCatalogServices(container);
            RegisterModuleBillerServices(container);
        }
    }
}
