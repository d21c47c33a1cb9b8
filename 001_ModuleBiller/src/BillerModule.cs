using Prism.Ioc;
using Prism.Modularity;

namespace Module.Biller
{
    public partial class BillerModule : IModule
    {
        /// <summary>
        /// No work runs here once the module has loaded.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
