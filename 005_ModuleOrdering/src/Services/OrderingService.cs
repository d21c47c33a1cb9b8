/*
 * Wraps the ordering REST API. Each method builds an absolute URL from
 * GlobalSetting.Instance.BaseOrderingEndpoint and a relative path from UrlsConfig.OrderOperations,
 * then calls the shared request provider with the caller's access token. Reads use GET. Commands
 * are serialized to JSON with Newtonsoft into a StringContent body and sent with POST or PUT. Only
 * BadRequestException is caught, and it maps to one of three shapes: false for the bool methods,
 * null, zero or empty text for reads, or a ValidationViewModel parsed from the exception message
 * for the validating commands, which return null on success. Every other exception passes through
 * to the calling view model.
 */
using Module.Core.Services.RequestProvider;
using Module.Core.Config;
using System.Net.Http;
using Module.Ordering.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core.Exceptions;
using Module.Core.Helpers;
using Module.Core;
using Module.Core.Models;
using Newtonsoft.Json;

namespace Module.Ordering.Services
{

    /// <summary>
    /// Manage order endpoint api
    /// </summary>
    public class OrderingService : IOrderingService
    {
        /// <summary>
        /// Injected once and shared by every method; no other state is kept between calls.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        public OrderingService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Confirm direct order
        /// </summary>
        public async Task<ValidationViewModel> ConfirmDirectOrder(ConfirmDirectOrderCommand cmd, string token)
        {
            // A null return means the server accepted the confirmation; a non-null result carries
            // the validation errors parsed from the BadRequestException message.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.ConfirmDirectOrder());
            // Only the header name x-requestid is handed to the provider; this class sets no value
            // for it.
            string header = "x-requestid";
            // The whole command, including its Pin and payer fields, goes into the body; a
            // StringContent built from a string alone starts with the text/plain UTF-8 default
            // media type.
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                // The exception message is read as the server's JSON validation body; if it is not
                // valid JSON, Newtonsoft throws and that exception leaves this method.
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }

        /// <summary>
        /// Create new schedule pickup
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public async Task<bool> CreateNewSchedulePickup(CreateSchedulePickupCommand cmd, string token)
        {
            // Returns true when the POST completes without a BadRequestException and false when
            // one is thrown; SchedulePickupViewModel uses false to show its failure alert and stay
            // on its last step.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.CreateNewSchedulePickup());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException)
            {
                return false;
            }

            return true;
        }
    

        /// <summary>
        /// Process schedule pickup
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<bool> ProcessSchedulePickup(ProcessSchedulePickupCommand cmd, string token)
        {
            // Same true/false mapping as CreateNewSchedulePickup, but the command is sent with PUT
            // rather than POST.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.ProcessSchedulePickup());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PutAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Process payment schedule pickup
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ProcessPaymentSchedulePickup(ProcessPaymentSchedulePickupCommand cmd, string token)
        {
            // Also a PUT with the true/false mapping; only the UrlsConfig path differs from
            // ProcessSchedulePickup.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.ProcessPaymentSchedulePickup());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PutAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get schedule pickup
        /// </summary>
        /// <returns></returns>
        public async Task<Models.OrderViewModel> GetSchedulePickup(int orderId, string token)
        {
            // The order id is placed in the path by UrlsConfig; a bad request yields null, so
            // callers cannot tell a rejected id from any other 400 response.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetSchedulePickup(orderId));

            try
            {
                return await _requestProvider.GetAsync<Models.OrderViewModel>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get ongoing schedule pickup by query
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Models.OrderViewModel>> GetOngoingSchedulePickupByQuery(string token, string geocoding, DateTime startDate, DateTime endDate)
        {
            // The geocoding text and the start and end dates become URL parts inside UrlsConfig,
            // so their text format, including how each DateTime is written, is decided there and
            // not here.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetOngoingSchedulePickupByQuery(geocoding, startDate, endDate));

            try
            {
                return await _requestProvider.GetAsync<IEnumerable<Models.OrderViewModel>>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get ongoing orders by user id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IEnumerable<Models.OrderViewModel>> GetOngoingOrdersByUserId(string id, string token)
        {
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetOngoingOrderByUserId((id)));

            try
            {
                // The body is read as a List and returned through the IEnumerable signature; on a
                // bad request callers get null rather than an empty list.
                return await _requestProvider.GetAsync<List<Models.OrderViewModel>>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get history orders by user id
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Models.OrderViewModel>> GetHistoryOrdersByUserId(string id, string token)
        {
            // Same pattern as GetOngoingOrdersByUserId, with only the history path from UrlsConfig
            // differing.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetHistoryOrdersByUserId(id));

            try
            {
                return await _requestProvider.GetAsync<List<Models.OrderViewModel>>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get order details
        /// </summary>
        /// <returns></returns>
        public async Task<Order> GetOrderDetailsByOrderIdAsync(int id, string token)
        {
            // Returns the detailed Order type, not the list-item Models.OrderViewModel that the
            // list methods return.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetOrderDetailById(id));

            try
            {
                return await _requestProvider.GetAsync<Order>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Issue new direct order
        /// </summary>
        /// <returns></returns>
        public async Task<string> IssueDirectOrder(IssueDirectOrderCommand cmd, string token)
        {
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.IssueDirectOrder());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));
            // Starts as an empty string, so a bad request returns empty text; on success the value
            // is replaced by the response body read as a string.
            string result = "";

            try
            {
                result = await _requestProvider.PostAsync<string>(requestUrl, content, token, header);
            }
            catch (BadRequestException)
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Set the seller of direct order
        /// </summary>
        /// <returns></returns>
        public async Task<ValidationViewModel> SetSellerDirectOrder(SetSellerDirectOrderCommand cmd, string token)
        {
            // Uses the same validation-result convention as ConfirmDirectOrder: null on success,
            // parsed errors on a bad request.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.SetSellerDirectOrder());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }

        /// <summary>
        /// Get waiting payment orders by user id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<IEnumerable<Models.OrderViewModel>> GetWaitingPaymentOrdersByUserId(string id, string token)
        {
            // OrderViewModel.Refresh assigns this result straight to its bound list, so a null
            // from a bad request replaces that list with null.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetWaitingPaymentOrderByUserId(id));

            try
            {
                return await _requestProvider.GetAsync<List<Models.OrderViewModel>>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Create new subscription pickup
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<ValidationViewModel> CreateNewSubscriptionPickup(CreatePickupSubscriptionCommand cmd, string token)
        {
            // POST with the validation-result convention: null when accepted, otherwise errors
            // parsed from the exception message.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.CreateNewSubscriptionPickup());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }

        /// <summary>
        /// Edit subscription location
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<ValidationViewModel> EditSubscriptionLocation(EditSubscriptionLocationCommand cmd, string token)
        {
            // Sent with PUT; the result follows the same null-or-validation-errors rule as the
            // other validating commands.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.EditSubscriptionLocation());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PutAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }

        /// <summary>
        /// Unsubscribe subscription pickup
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<ValidationViewModel> Unsubscribe(UnsubscribeCommand cmd, string token)
        {
            // Also a PUT with the null-or-validation-errors result.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.Unsubscribe());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PutAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }
    
        /// <summary>
        /// Get subscription info by user id
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<SubscriptionInfoViewModel> GetSubscriptionInfo(string userId, string token)
        {
            // Null when the server answers with a bad request.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetSubscriptionInfo(userId));

            try
            {
                return await _requestProvider.GetAsync<SubscriptionInfoViewModel>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Get subscription id by user id
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<int> GetSubscriptionSettingId(string userId, string token)
        {
            // The response body is read as a plain integer; on a bad request 0 is returned in
            // place of an id.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetSubscriptionId(userId));

            try
            {
                return await _requestProvider.GetAsync<int>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return 0;
            }
        }   
        
        /// <summary>
        /// Get subscription price
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<decimal> GetSubscriptionPrice(string token)
        {
            // default for decimal is 0m, so a rejected request reports a price of zero.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetSubscriptionPrice());

            try
            {
                return await _requestProvider.GetAsync<decimal>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return default;
            }
        }

        /// <summary>
        /// Retrieved subscription by geocoding for MCs
        /// </summary>
        /// <param name="geocoding"></param>
        /// <param name="area"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<IEnumerable<SubscriptionViewModel>> RetrieveAndNotifyNearbySubscription(string geocoding, string area, string token)
        {
            // Both the geocoding and area strings go into the URL built by UrlsConfig; the list is
            // null on a bad request.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.RetrieveAndNotifyNearbySubscription(geocoding, area));

            try
            {
                return await _requestProvider.GetAsync<IEnumerable<SubscriptionViewModel>>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// Pick up subscription
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<ValidationViewModel> PickupSubscription(CreatePickupHistoryCommand cmd, string token)
        {
            // Posts the subscription setting id and MC user id; null means accepted, otherwise the
            // parsed validation errors are returned.
            var requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.PickupSubscription());
            string header = "x-requestid";
            var content = new StringContent(JsonConvert.SerializeObject(cmd));

            try
            {
                await _requestProvider.PostAsync(requestUrl, content, token, header);
            }
            catch (BadRequestException error)
            {
                return JsonConvert.DeserializeObject<ValidationViewModel>(error.Message);
            }

            return null;
        }
    }
}
