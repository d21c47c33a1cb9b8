/*
 * Parses a pipe-delimited "Key=value" string into seventeen string properties. ToViewModel splits
 * the input on '|' and fills each property through FindKeyAndReturnValue. That helper scans the
 * whole segment list once per key, and nothing is kept besides the properties themselves. All
 * values stay strings, amounts and fees included, so no number parsing happens here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Wallet.Extensions
{
    public class TransactionDetail
    {
        public TransactionDetail()
        {
        }

        public string SubscriptionId { get; set; }
        public string OrderId { get; set; }
        public string VendorReferenceNo { get; set; }
        public string Vendor { get; set; }
        public string PaymentMethod { get; set; }
        public string Type { get; set; }
        public string BillerProduct { get; set; }
        public string BillerCompany { get; set; }
        public string BillerType { get; set; }
        public string BillerName { get; set; }
        public string BillAmount { get; set; }
        public string BillPeriode { get; set; }
        public string TotalInvoice { get; set; }
        public string AdminFee { get; set; }
        public string CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public string CustomerRefNo { get; set; }

        /// <summary>
        /// Takes the first segment starting with "name=", so a key that ends with another key's
        /// name (Type in BillerType) never matches it. The text after the last '=' wins, so a
        /// value containing '=' keeps only its tail. A missing key gives "", never null.
        /// </summary>
        private string FindKeyAndReturnValue(List<string> datas, string name)
        {
            // Ordinal comparison makes the match case-sensitive, so "orderid=5" does not fill
            // OrderId.
            List<string> adata = datas.Where(x => x.StartsWith(name + "=", StringComparison.Ordinal)).ToList();
            if (adata.Count > 0)
            {
                // Example: "CustomerName=A=B" splits into "CustomerName", "A", "B" and returns
                // "B".
                return adata.First().Split('=').Last();
            }
            return "";
        }

        /// <summary>
        /// Overwrites all seventeen properties on every call, even those missing from the new
        /// string, so nothing carries over from an earlier call.
        /// </summary>
        public void ToViewModel(string detail)
        {
            // Splitting keeps empty segments, so "OrderId=7|" yields "OrderId=7" and "", and the
            // empty entry never matches a key. A null detail throws here, before any property is
            // assigned.
            List<string> datas =
                detail.Split('|').ToList();
            SubscriptionId = FindKeyAndReturnValue(datas, "SubscriptionId");
            OrderId = FindKeyAndReturnValue(datas, "OrderId");
            VendorReferenceNo = FindKeyAndReturnValue(datas, "VendorReferenceNo");
            Vendor = FindKeyAndReturnValue(datas, "Vendor");
            PaymentMethod = FindKeyAndReturnValue(datas, "PaymentMethod");
            Type = FindKeyAndReturnValue(datas, "Type");
            BillerProduct = FindKeyAndReturnValue(datas, "BillerProduct");
            BillerCompany = FindKeyAndReturnValue(datas, "BillerCompany");
            BillerType = FindKeyAndReturnValue(datas, "BillerType");
            BillerName = FindKeyAndReturnValue(datas, "BillerName");
            BillAmount = FindKeyAndReturnValue(datas, "BillAmount");
            BillPeriode = FindKeyAndReturnValue(datas, "BillPeriode");
            TotalInvoice = FindKeyAndReturnValue(datas, "TotalInvoice");
            AdminFee = FindKeyAndReturnValue(datas, "AdminFee");
            CustomerNo = FindKeyAndReturnValue(datas, "CustomerNo");
            CustomerName = FindKeyAndReturnValue(datas, "CustomerName");
            CustomerRefNo = FindKeyAndReturnValue(datas, "CustomerRefNo");
        }
    }
}
