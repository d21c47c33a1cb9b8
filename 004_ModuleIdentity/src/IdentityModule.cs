/*
 * Registers nine view and view-model pairs with Prism navigation, covering the account screens
 * from the sign-in choice through PIN handling, logging in and out, settings and the partner
 * upgrade, so that the view models can reach each screen by name.
 */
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
    /// Prism module for the account area; it registers its views and does no work when the module
    /// is initialized.
    /// </summary>
    public class IdentityModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Prism calls this while loading the module. Without an explicit name, each pair is keyed
        /// by the view's type name, such as "LoginView", which is the string the view models pass
        /// to NavigateAsync.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<AuthView, AuthViewModel>();
            containerRegistry.RegisterForNavigation<LoginView, LoginViewModel>();
            containerRegistry.RegisterForNavigation<RegisterView, RegisterViewModel>();
            containerRegistry.RegisterForNavigation<ForgetPinView, ForgetPinViewModel>();
            containerRegistry.RegisterForNavigation<ChangePinView, ChangePinViewModel>();
            containerRegistry.RegisterForNavigation<LoggingInView, LoggingInViewModel>();
            containerRegistry.RegisterForNavigation<LoggingOutView, LoggingOutViewModel>();
            containerRegistry.RegisterForNavigation<AccountSettingView, AccountSettingViewModel>();
            containerRegistry.RegisterForNavigation<UpgradePartnerAccountView, UpgradePartnerAccountViewModel>();
        }
    }
}
