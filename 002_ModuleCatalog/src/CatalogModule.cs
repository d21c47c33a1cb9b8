/*
 * Prism module that makes the two catalog pages reachable by navigation. Each page is paired with
 * its view model, and the module does no work once it is initialized.
 */
using Module.Catalog.ViewModels;
using Module.Catalog.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Catalog
{
    public class CatalogModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registers the catalog views for navigation by their class names.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registering the view model type here lets Prism create and attach it when the view
            // is navigated to.
            containerRegistry.RegisterForNavigation<MaterialItemListView, MaterialItemListViewModel>();
            containerRegistry.RegisterForNavigation<MaterialMenuView, MaterialMenuViewModel>();
        }
    }
}
