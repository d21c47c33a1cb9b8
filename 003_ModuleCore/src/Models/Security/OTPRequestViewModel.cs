namespace Module.Core.Models.Security
{
    /// <summary>
    /// Answer to a request for an SMS code: the request's id and the hash the code is checked
    /// against.
    /// </summary>
    public class OTPRequestViewModel
    {
        public string Sid { get; set; }
        public string Hash { get; set; }
    }
}
