/*
 * Pairs a numeric id with a name to give an Order's status.
 */
namespace Module.Ordering.Models
{
    public class OrderStatus
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
