/*
 * Label list for one sub-type, as returned by GetMaterialLabels and shown in the label dialog.
 */
using System.Collections.Generic;

namespace Module.Catalog.Models 
{
    public class CatalogLabelGroupViewModel
    {
        public string SubType { get; set; }
        public List<CatalogLabelViewModel> Labels { get; set; }
    }
}
