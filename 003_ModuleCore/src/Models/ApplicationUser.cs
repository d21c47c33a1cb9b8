namespace Module.Core.Models
{
    /// <summary>
    /// An account on the identity server.
    /// </summary>
    public class ApplicationUser
    {
    }
}
