/*
 * Holds an order with its line items, pickup schedule, payer and recipient, payment method,
 * status, and location as four area levels plus coordinates.
 */
using System;
using System.Collections.Generic;

namespace Module.Ordering.Models
{
    public class Order
    {
        public int Id { get; set; }
        public List<OrderItem> OrderItems { get; set; }
        public SchedulePickup SchedulePickup { get; set; }
        public int PromoId { get; set; }
        public int CouponId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime IssuedTime { get; set; }
        public string PayerId { get; set; }
        public string RecipientId { get; set; }
        public string Username { get; set; }
        public string PayerUsername { get; set; }
        public string PaymentMethod { get; set; }
        public string AreaLevel1 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel4 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Joins area levels from level 4 down to level 1, so levels 1 to 4 set to 'A','B','C','D'
        /// give 'D, C, B, A'; a null level leaves an empty slot between commas.
        /// </summary>
        public string FullAddress => $"{AreaLevel4}, {AreaLevel3}, {AreaLevel2}, {AreaLevel1}";
        public OrderStatus OrderStatus { get; set; }
    }
}
