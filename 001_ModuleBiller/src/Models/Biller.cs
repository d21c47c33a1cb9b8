/*
 * Describes one biller: its code, name, icon URI, type, vendor and its list of BillerPrice
 * options.
 */
using System.Collections.Generic;

namespace Module.Biller.Models
{
    public class Biller
    {
        public string ImageUri { get; set; }
        public string BillerCode { get; set; }
        public string BillerName { get; set; }
        public List<BillerPrice> Prices { get; set; }
        public BillerType BillerType { get; set; }
        public Wallet.Models.Vendor Vendor { get; set; }
    }
}
