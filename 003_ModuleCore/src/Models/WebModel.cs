namespace Module.Core.Models
{
    /// <summary>
    /// What the web view shows: a page address, or else a piece of HTML.
    /// </summary>
    public class WebModel
    {
        public string Url { get; set; }
        public string Html { get; set; }
    }
}
