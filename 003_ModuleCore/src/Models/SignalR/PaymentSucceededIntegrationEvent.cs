namespace Module.Core.Models.SignalR
{
    /// <summary>
    /// Pushed when an order has been paid: the amount, the fee the payer paid, the contribution
    /// (Csr) and the payment method.
    /// </summary>
    public class PaymentSucceededIntegrationEvent
    {
        public decimal Amount { get; set; }
        public decimal Fee { get; set; }
        public decimal Csr { get; set; }
        public string PaymentMethod { get; set; }
    }
}
