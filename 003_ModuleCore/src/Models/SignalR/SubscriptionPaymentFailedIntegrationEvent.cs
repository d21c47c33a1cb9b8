namespace Module.Core.Models.SignalR
{
    /// <summary>
    /// Pushed when paying for a pickup subscription failed, with the reason.
    /// </summary>
    public class SubscriptionPaymentFailedIntegrationEvent
    {
        public string Message { get; set; }
    }
}
