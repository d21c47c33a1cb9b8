// Stands in for Prism.DryIoc's PrismApplication (Prism.Forms): a plain stand-in written from the
// callers.
using System;
using System.Linq;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    /// <summary>
    /// Starts the application as it is constructed: creates the container, registers Prism's
    /// services, then the platform's and the application's types, loads the modules of the
    /// catalog (each one's RegisterTypes, then OnInitialized), and calls OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            ModalPopped += OnModalPopped;
            _platformInitializer = initializer;
            InitializeInternal();
        }

        protected IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        private void InitializeInternal()
        {
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        protected virtual void Initialize()
        {
            ContainerLocator.SetContainerExtension(CreateContainerExtension);
            _containerExtension = ContainerLocator.Current;
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();

            ConfigureModuleCatalog(Container.Resolve<IModuleCatalog>());
            NavigationService = Container.Resolve<INavigationService>();
            InitializeModules();
        }

        protected virtual IContainerExtension CreateContainerExtension()
        {
            return new DryIocContainerExtension();
        }

        /// <summary>
        /// A view model made for a page gets a navigation service of its own, bound to that page.
        /// </summary>
        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                if (view is Page page)
                {
                    return Container.Resolve(type, (typeof(INavigationService), CreateNavigationService(page)));
                }
                return Container.Resolve(type);
            });
        }

        protected virtual INavigationService CreateNavigationService(Page page)
        {
            var navigationService = Container.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
            }
            return navigationService;
        }

        /// <summary>
        /// Registers fewer of Prism's services than Prism.Forms does, which also registers services
        /// such as IEventAggregator and IPageDialogService. Here those interfaces stay
        /// unregistered, so resolving a view model that asks for one fails.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerRegistry>(_containerExtension);
            containerRegistry.RegisterSingleton<IDependencyService, Prism.Services.DependencyService>();
            containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
            containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void InitializeModules()
        {
            var catalog = Container.Resolve<IModuleCatalog>();
            if (catalog.Modules.Any(m => m.InitializationMode == InitializationMode.WhenAvailable))
            {
                Container.Resolve<IModuleManager>().Run();
            }
        }

        protected override void OnResume()
        {
            foreach (var page in PageUtilities.GetShownPages(PageUtilities.GetTopPage(this), true))
            {
                PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(page, x => x.OnResume());
            }
        }

        protected override void OnSleep()
        {
            foreach (var page in PageUtilities.GetShownPages(PageUtilities.GetTopPage(this), true))
            {
                PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(page, x => x.OnSleep());
            }
        }

        /// <summary>
        /// The device's Back removed a modal page (navigation services handle their own).
        /// </summary>
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (!PageNavigationService.IsNavigating)
            {
                PageNavigationService.HandleSystemGoBack(e.Modal, PageUtilities.GetTopPage(this));
            }
        }
    }
}
