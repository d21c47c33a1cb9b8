namespace Module.Identity.Models
{
    /// <summary>
    /// A user returned by QueryUsers.
    /// </summary>
    public class User
    {
        public string Id { get; set; }
    }
}
