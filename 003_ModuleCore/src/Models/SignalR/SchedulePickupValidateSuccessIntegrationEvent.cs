namespace Module.Core.Models.SignalR
{
    /// <summary>
    /// Pushed when the collector has checked a scheduled pickup: the order to pay, its amount and
    /// payment method.
    /// </summary>
    public class SchedulePickupValidateSuccessIntegrationEvent
    {
        public int OrderId { get; set; }
        public decimal Amount { get; set; }
        public string PaymentMethod { get; set; }
    }
}
