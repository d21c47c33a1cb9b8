/*
 * Bundles an order id and name, a chosen payment method, the payer and seller ids with their
 * usernames, and the catalog item DTOs in one model.
 */
using System.Collections.Generic;
using Module.Catalog.Models;

namespace Module.Ordering.Models
{
    public class PaymentMethodModel
    {
        public string Name { get; set; }
        public int OrderId { get; set; }
        public string PayerId { get; set; }
        public string PaymentMethod { get; set; }
        public List<OrderItemDTO> Items { get; set; }
        public string PayerUsername { get; set; }
        public string SellerId { get; set; }
        public string SellerUsername { get; set; }
    }
}
