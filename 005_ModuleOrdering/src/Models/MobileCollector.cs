namespace Module.Ordering.Models
{
    /// <summary>
    /// Mobile collector record: the area it serves and whether it is verified.
    /// </summary>
    public class MobileCollector
    {
        public string AreaLevel3 { get; set; }
        public bool IsVerified { get; set; }
    }
}
