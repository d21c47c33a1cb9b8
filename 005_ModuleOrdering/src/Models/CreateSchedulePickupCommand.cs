using System;

namespace Module.Ordering.Models
{
    /// <summary>
    /// Asks the service to schedule a pickup at the chosen place, date and time slot.
    /// </summary>
    public class CreateSchedulePickupCommand
    {
        public string Address { get; set; }
        public string Area { get; set; }
        public string Description { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string PickupAlias { get; set; }
        public string RecipientId { get; set; }
        public DateTime ScheduledDate { get; set; }
        public string ScheduledTime { get; set; }
    }
}
