namespace Module.Ordering.Models
{
    /// <summary>
    /// Schedule pickup attached to an order, with its own status.
    /// </summary>
    public class SchedulePickup
    {
        public SchedulePickupStatus SchedulePickupStatus { get; set; }
    }
}
