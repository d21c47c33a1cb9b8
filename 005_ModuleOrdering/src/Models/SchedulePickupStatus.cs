/*
 * Pairs a numeric id with a name to give a scheduled pickup's status.
 */
namespace Module.Ordering.Models
{
    public class SchedulePickupStatus
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
