namespace Module.Core.Models.News
{
    /// <summary>
    /// A news item on the home page; tapping it opens Url in the web view.
    /// </summary>
    public class NewsModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; }
    }
}
