/*
 * Top level of the top-up tree: a named group with an image and its payment methods.
 */
using System.Collections.Generic;

namespace Module.Wallet.Models.Topup
{
    public class TopupGroup
    {
        public string Name { get; set; }
        public string ImageUri { get; set; }
        public IEnumerable<TopupMethod> Methods { get; set; }
    }
}
