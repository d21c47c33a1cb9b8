/*
 * Result of the postpaid mobile list lookup: a vendor, a bill code and its companies.
 */
using System.Collections.Generic;

namespace Module.Biller.Models
{
    public class BillerListViewModel
    {
        public string Vendor { get; set; }
        public string BillCode { get; set; }
        public List<BillerCompanyViewModel> Companies { get; set; }
    }
}
