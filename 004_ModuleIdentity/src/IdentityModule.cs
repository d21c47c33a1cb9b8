using Module.Core.Models.User;
using Module.Core.Services.Navigation;
using Module.Identity.ViewModels;
using Module.Identity.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;

namespace Module.Identity
{
    /// <summary>
    /// Prism module for the account area; it does no work when the module is initialized.
    /// </summary>
    public class IdentityModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
