using Prism.Ioc;
using Prism.Modularity;

namespace Module.Catalog
{
    public class CatalogModule : IModule
    {
        /// <summary>
        /// Nothing is resolved here; the module adds no work at initialization.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
