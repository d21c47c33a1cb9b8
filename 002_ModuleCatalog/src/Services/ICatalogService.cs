/*
 * Contract for fetching catalog groups, items and labels with a bearer token, implemented by
 * CatalogService and used by MaterialMenuViewModel.
 */
using Module.Catalog.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Module.Catalog.Services {
    public interface ICatalogService {
        Task<IEnumerable<CatalogTypeGroupViewModel>> GetMaterialGroup(string token);
        Task<IEnumerable<CatalogItemGroupViewModel>> GetMaterialItems(
            string subType,
            string areaName,
            string priceType,
            string token);
        Task<CatalogLabelGroupViewModel> GetMaterialLabels(
            string subType,
            string areaName,
            string priceType,
            string token);
    }
}
