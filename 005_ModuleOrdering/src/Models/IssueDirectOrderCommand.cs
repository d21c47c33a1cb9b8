/*
 * Carries the data for IOrderingService.IssueDirectOrder: the order id and name, payer and
 * recipient ids with their usernames, and the catalog item DTOs.
 */
using System.Collections.Generic;
using Module.Catalog.Models;

namespace Module.Ordering.Models
{
    public class IssueDirectOrderCommand
    {
        public IssueDirectOrderCommand()
        {
        }

        /// <summary>
        /// The usernames come last here, after items, not beside their ids, so positional callers
        /// must follow this order.
        /// </summary>
        public IssueDirectOrderCommand(int orderId, string name, string payerId, string recipientId, List<OrderItemDTO> items, string payerUsername, string recipientUsername)
        {
            OrderId = orderId;
            Name = name;
            PayerId = payerId;
            RecipientId = recipientId;
            Items = items;
            PayerUsername = payerUsername;
            RecipientUsername = recipientUsername;
        }

        public int OrderId { get; set; }
        public string Name { get; set; }
        public string PayerId { get; set; }
        public string RecipientId { get; set; }
        public List<OrderItemDTO> Items { get; set; }
        public string PayerUsername { get; set; }
        public string RecipientUsername { get; set; }
    }
}
