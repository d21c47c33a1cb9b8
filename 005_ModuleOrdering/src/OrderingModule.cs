/*
 * Prism module that makes the ordering flow's pages reachable by navigation, pairing each page
 * with its view model in the container. Prism calls RegisterTypes while the module loads and
 * OnInitialized afterwards, and only RegisterTypes does any work here. Pages from the orders,
 * pickup, payment and subscription areas are registered together, along with one pair from the
 * identity area.
 */
using Module.Identity.ViewModels;
using Module.Identity.Views;
using Module.Ordering.ViewModels.Orders;
using Module.Ordering.ViewModels.Payment;
using Module.Ordering.ViewModels.Pickup;
using Module.Ordering.ViewModels.Subscription;
using Module.Ordering.Views;
using Module.Ordering.Views.Orders;
using Module.Ordering.Views.Payment;
using Module.Ordering.Views.Pickup;
using Module.Ordering.Views.Subscription;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Modularity;

namespace Module.Ordering
{
    public partial class OrderingModule : IModule
    {
        /// <summary>
        /// Does nothing once the container is built; the module's only effect is its navigation
        /// registrations.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registers the ordering, payment, subscription and pickup views for navigation by their
        /// class names.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no explicit name, each call keys the page by the view's type name. Navigating
            // to "OrderBasketView" therefore creates that view with an OrderBasketViewModel as its
            // binding context.
            containerRegistry.RegisterForNavigation<OrderBasketView, OrderBasketViewModel>();
            containerRegistry.RegisterForNavigation<OrderView, OrderViewModel>();
            containerRegistry.RegisterForNavigation<OrderDetailsView, OrderDetailsViewModel>();
            containerRegistry.RegisterForNavigation<OrderDetailsItemView, OrderDetailsItemViewModel>();
            containerRegistry.RegisterForNavigation<OrderCompletedView, OrderCompletedViewModel>();
            containerRegistry.RegisterForNavigation<OrderCreationFailedView, OrderCreationFailedViewModel>();
            containerRegistry.RegisterForNavigation<SchedulePickupView, SchedulePickupViewModel>();
            containerRegistry.RegisterForNavigation<PaymentDetailsView, PaymentDetailsViewModel>();
            containerRegistry.RegisterForNavigation<PaymentMethodView, PaymentMethodViewModel>();
            containerRegistry.RegisterForNavigation<PaymentConfirmationView, PaymentConfirmationViewModel>();
            containerRegistry.RegisterForNavigation<PaymentSuccessView, PaymentSuccessViewModel>();
            containerRegistry.RegisterForNavigation<PaymentFailedView, PaymentFailedViewModel>();
            containerRegistry.RegisterForNavigation<ProcessingPaymentView, ProcessingPaymentViewModel>();
            containerRegistry.RegisterForNavigation<BalanceNotEnoughView, BalanceNotEnoughViewModel>();
            // This pair comes from the Module.Identity namespaces brought in by the usings at the
            // top. Registering it here makes it navigable by name whenever this module loads.
            containerRegistry.RegisterForNavigation<WaitingPaymentView, WaitingPaymentViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionPickingUpView, SubscriptionPickingUpViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionPickedUpView, SubscriptionPickedUpViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionDashboardView, SubscriptionDashboardViewModel>();
            containerRegistry.RegisterForNavigation<SubscriptionPaymentMethodView, SubscriptionPaymentMethodViewModel>();
            containerRegistry.RegisterForNavigation<MCPickupView, MCPickupViewModel>();
        }
    }
}
