/*
 * Carries the payer id passed to IOrderingService.Unsubscribe.
 */
namespace Module.Ordering.Models
{
    public class UnsubscribeCommand
    {
        public string PayerId { get; set; }
    }
}
