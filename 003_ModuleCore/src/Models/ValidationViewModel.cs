namespace Module.Core.Models
{
    /// <summary>
    /// Error a service answers with on a bad request: the field it concerns and the message to show.
    /// </summary>
    public class ValidationViewModel
    {
        public string Key { get; set; }
        public string Message { get; set; }
    }
}
