/*
 * A company returned by biller lookups, with its code, short and full names, image and purchasable
 * items.
 */
using System.Collections.Generic;

namespace Module.Biller.Models
{
    public class BillerCompanyViewModel
    {
        public string CompanyCode { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Image { get; set; }
        public List<BillerItemViewModel> Items { get; set; }
    }
}
