/*
 * Plain data shape for one catalog item as received from the catalog service, carrying its display
 * fields and the list of options the user can pick from.
 */
using System.Collections.Generic;

namespace Module.Catalog.Models {
    public class CatalogItemGroupViewModel {
        public string CatalogItemId { get; set; }
        public string Description { get; set; }
        public string Editor { get; set; }
        public string LastUpdated { get; set; }
        public string CatalogName { get; set; }
        public string ImageUri { get; set; }
        /// <summary>
        /// Each option becomes one entry in the action sheet built by SelectMaterialItem, and its
        /// position in this list is used to find the chosen option again.
        /// </summary>
        public List<CatalogOptionViewModel> CatalogOptions { get; set; }
    }
}
