/*
 * Declares the asynchronous ordering operations: issuing, confirming and assigning sellers to
 * direct orders; creating, processing and paying for scheduled pickups; querying orders by id,
 * user, area and dates; and managing pickup subscriptions. Every method takes a token string that
 * goes with the request. Results come back as plain values, bool flags, ValidationViewModel
 * results or view models.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Catalog.Models;
using Module.Core.Models;
using Module.Ordering.Models;

namespace Module.Ordering.Services
{
    public interface IOrderingService
    {
        /// <summary>
        /// Returns a string rather than a ValidationViewModel, unlike the other direct order
        /// operations.
        /// </summary>
        Task<string> IssueDirectOrder(Models.IssueDirectOrderCommand cmd, string token);
        Task<ValidationViewModel> ConfirmDirectOrder(ConfirmDirectOrderCommand cmd, string token);
        Task<ValidationViewModel> SetSellerDirectOrder(SetSellerDirectOrderCommand cmd, string token);
        Task<bool> CreateNewSchedulePickup(CreateSchedulePickupCommand cmd, string token);
        Task<bool> ProcessSchedulePickup(ProcessSchedulePickupCommand cmd, string token);
        Task<bool> ProcessPaymentSchedulePickup(ProcessPaymentSchedulePickupCommand cmd, string token);
        Task<OrderViewModel> GetSchedulePickup(int orderId, string token);
        /// <summary>
        /// The token comes first here, before the geocoding and date range filters, whereas the
        /// other methods take it last.
        /// </summary>
        Task<IEnumerable<OrderViewModel>> GetOngoingSchedulePickupByQuery(string token, string geocoding, DateTime startDate, DateTime endDate);
        Task<IEnumerable<OrderViewModel>> GetOngoingOrdersByUserId(string id, string token);
        Task<IEnumerable<OrderViewModel>> GetWaitingPaymentOrdersByUserId(string id, string token);
        Task<IEnumerable<OrderViewModel>> GetHistoryOrdersByUserId(string id, string token);
        Task<Order> GetOrderDetailsByOrderIdAsync(int id, string token);
        /// <summary>
        /// The Models. prefix ties these command types to Module.Ordering.Models, since two other
        /// model namespaces are also imported.
        /// </summary>
        Task<ValidationViewModel> CreateNewSubscriptionPickup(Models.CreatePickupSubscriptionCommand cmd, string token);
        Task<ValidationViewModel> EditSubscriptionLocation(Models.EditSubscriptionLocationCommand cmd, string token);
        Task<ValidationViewModel> Unsubscribe(Models.UnsubscribeCommand cmd, string token);
        Task<SubscriptionInfoViewModel> GetSubscriptionInfo(string userId, string token);
        Task<int> GetSubscriptionSettingId(string userId, string token);
        Task<decimal> GetSubscriptionPrice(string token);
        Task<IEnumerable<SubscriptionViewModel>> RetrieveAndNotifyNearbySubscription(string geocoding, string area, string token);
        Task<ValidationViewModel> PickupSubscription(CreatePickupHistoryCommand cmd, string token);
    }
}
