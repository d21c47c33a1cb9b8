/*
 * Sends the catalog reads to the remote catalog endpoint. Each method builds a URI from the
 * configured catalog base address plus an operation path, then asks the request provider for a GET
 * with the caller's token, typed to the expected model. No state is kept besides the injected
 * request provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Module.Core;
using Module.Core.Helpers;
using Module.Core.Services.RequestProvider;
using Module.Catalog.Models;

namespace Module.Catalog.Services {
    public class CatalogService : ICatalogService {
        private readonly IRequestProvider _requestProvider;

        public CatalogService(IRequestProvider requestProvider) {
            _requestProvider = requestProvider;
        }

        #region -- Catalog Module --

        public async Task<IEnumerable<CatalogTypeGroupViewModel>> GetMaterialGroup(string token) {
            // The base address comes from the shared GlobalSetting instance, so changing that
            // setting changes where every call goes.
            string uri =  UriHelper.CombineUri(GlobalSetting.Instance.CatalogEndpoint, Core.Config.UrlsConfig.CatalogOperations.GetMaterialGroup());
            return await _requestProvider.GetAsync<IEnumerable<CatalogTypeGroupViewModel>>(uri, token);
        }

        public async Task<IEnumerable<CatalogItemGroupViewModel>> GetMaterialItems(
            string subType,
            string areaName,
            string priceType,
            string token) {
            // Sub-type, area and price type go into the path built by UrlsConfig. The menu view
            // model passes the geocoded AreaLevel1 as the area and a role-derived price type such
            // as "mpprice".
            string uri = UriHelper.CombineUri(GlobalSetting.Instance.CatalogEndpoint, Core.Config.UrlsConfig.CatalogOperations.GetMaterialItems(subType, areaName, priceType));
            return await _requestProvider.GetAsync<IEnumerable<CatalogItemGroupViewModel>>(uri, token);
        }

        public async Task<CatalogLabelGroupViewModel> GetMaterialLabels(
            string subType,
            string areaName,
            string priceType,
            string token) {
            string uri = UriHelper.CombineUri(GlobalSetting.Instance.CatalogEndpoint, Core.Config.UrlsConfig.CatalogOperations.GetMaterialLabels(subType, areaName, priceType));
            // Returns a single label group, not a sequence.
            return await _requestProvider.GetAsync<CatalogLabelGroupViewModel>(uri, token);
        }
        #endregion
    }
}
