/*
 * Data shape for a sub-type entry inside a type group, holding the catalog items for that
 * sub-type.
 */
using System.Collections.Generic;

namespace Module.Catalog.Models {
    public class CatalogSubTypeGroupViewModel {
        public string SubTypeGroup { get; set; }
        public string ImageUri { get; set; }
        /// <summary>
        /// The menu view model fills this list after a GetMaterialItems call, replacing whatever it
        /// held before.
        /// </summary>
        public List<CatalogItemGroupViewModel> CatalogItems { get; set; }
    }
}
