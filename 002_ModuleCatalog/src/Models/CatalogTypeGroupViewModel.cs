/*
 * Data shape for the top-level catalog group returned by GetMaterialGroup, nesting its sub-type
 * groups.
 */
using System.Collections.Generic;

namespace Module.Catalog.Models
{
    public class CatalogTypeGroupViewModel
    {
        public string GroupName { get; set; }
        public string ImageUri { get; set; }
        public List<CatalogSubTypeGroupViewModel> CatalogSubTypes { get; set; }
    }
}
