/*
 * Fetches mobile-collector data from the ordering API. Each method joins the configured ordering
 * base endpoint with a relative path from UrlsConfig and sends an authenticated GET with the
 * caller's token through the injected request provider. It returns the deserialized result. A
 * BadRequestException becomes a null result, so callers test for null; any other exception from
 * the provider reaches the caller.
 */
using Module.Core.Services.RequestProvider;
using Module.Core.Config;
using System.Net.Http;
using Module.Ordering.Services;
using System;
using Module.Ordering.Models;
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
    public class MCService : IMCService
    {
        /// <summary>
        /// The only state kept; it is injected once and used by both methods.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        public MCService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        public async Task<IEnumerable<CoverageSubscriptionPickupViewModel>> GetCoverageSubscriptionPickupAsync(string token)
        {
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetCoverageSubscriptionPickup());

            try
            {
                return await _requestProvider.GetAsync<IEnumerable<CoverageSubscriptionPickupViewModel>>(requestUrl, token);
            }
            catch(BadRequestException)
            {
                return null;
            }
        }

        public async Task<MobileCollector> GetMCInfoByUserIdAsync(string userId, string token)
        {
            // The user id is put into the path by UrlsConfig; this class does no escaping of its
            // own.
            string requestUrl = UriHelper.CombineUri(GlobalSetting.Instance.BaseOrderingEndpoint, UrlsConfig.OrderOperations.GetMCByUserId(userId));
            
            try
            {
                return await _requestProvider.GetAsync<MobileCollector>(requestUrl, token);
            }
            catch (BadRequestException)
            {
                return null;
            }
        }
    }

}
