/*
 * Names the payment method for the scheduled pickup order with OrderId.
 */
namespace Module.Ordering.Models
{
    public class ProcessPaymentSchedulePickupCommand
    {
        public int OrderId { get; set; }
        public string PaymentMethod { get; set; }
    }
}
