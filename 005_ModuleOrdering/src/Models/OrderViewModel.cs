using System;

namespace Module.Ordering.Models
{
    /// <summary>
    /// Order as listed by the ordering service; Id opens its details.
    /// </summary>
    public class OrderViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime IssuedTime { get; set; }
    }
}
