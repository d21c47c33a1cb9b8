/*
 * Carries a pickup order id, the payer id and username, the payment method and the item DTOs for
 * IOrderingService.ProcessSchedulePickup.
 */
using System.Collections.Generic;
using Module.Catalog.Models;

namespace Module.Ordering.Models
{
    public class ProcessSchedulePickupCommand
    {
        public int OrderId { get; set; }
        public string PayerId { get; set; }
        public string PayerUsername { get; set; }
        public string PaymentMethod { get; set; }
        public List<OrderItemDTO> Items { get; set; }
    }
}
