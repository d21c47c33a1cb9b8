/*
 * Registers the biller module's pages with Prism by pairing each view with the view model it gets
 * when navigated to. All of the module's work happens in RegisterTypes.
 */
using Module.Biller.ViewModels;
using Module.Biller.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Biller
{
    public partial class BillerModule : IModule
    {
        /// <summary>
        /// Has no body, so loading the module adds nothing beyond the registrations made in
        /// RegisterTypes.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registers the biller views for navigation by their class names.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Navigation keys used elsewhere in the module, such as "ProcessingBillView",
            // "BillPaymentSuccessView" and "BillPaymentFailedView" in BillerBPJSViewModel, must
            // match these view class names or navigation to them fails.
            containerRegistry.RegisterForNavigation<BillersView, BillersViewModel>();
            containerRegistry.RegisterForNavigation<BillerMobileView, BillerMobileViewModel>();
            containerRegistry.RegisterForNavigation<ContactView, ContactViewModel>();
            containerRegistry.RegisterForNavigation<BillerElectricityView, BillerElectricityViewModel>();
            containerRegistry.RegisterForNavigation<BillerPrepaidElectricityPaidView, BillerPrepaidElectricityPaidViewModel>();
            containerRegistry.RegisterForNavigation<BillerPDAMListView, BillerPDAMListViewModel>();
            containerRegistry.RegisterForNavigation<BillerPDAMView, BillerPDAMViewModel>();
            containerRegistry.RegisterForNavigation<BillerTelkomView, BillerTelkomViewModel>();
            containerRegistry.RegisterForNavigation<BillerBPJSView, BillerBPJSViewModel>();
            containerRegistry.RegisterForNavigation<ProcessingBillView, ProcessingBillViewModel>();
            containerRegistry.RegisterForNavigation<BillPaymentSuccessView, BillPaymentSuccessViewModel>();
            containerRegistry.RegisterForNavigation<BillPaymentFailedView, BillPaymentFailedViewModel>();
            containerRegistry.RegisterForNavigation<PrepaidTopupRequestedView, PrepaidTopupRequestedViewModel>();
        }
    }
}
