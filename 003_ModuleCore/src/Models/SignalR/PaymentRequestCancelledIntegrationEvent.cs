namespace Module.Core.Models.SignalR
{
    /// <summary>
    /// Pushed when a payment request was cancelled, with the reason.
    /// </summary>
    public class PaymentRequestCancelledIntegrationEvent
    {
        public string Message { get; set; }
    }
}
