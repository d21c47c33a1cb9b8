namespace Module.Core.Models.SignalR
{
    /// <summary>
    /// Pushed when a pickup subscription has been paid.
    /// </summary>
    public class SubscriptionPaymentSucceedIntegrationEvent
    {
    }
}
