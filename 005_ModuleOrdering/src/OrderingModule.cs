using Prism.AppModel;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Ordering
{
    public partial class OrderingModule : IModule
    {
        /// <summary>
        /// Prism calls this once the module is loaded; it sets nothing up.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
