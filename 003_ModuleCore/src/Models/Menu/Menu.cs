namespace Module.Core.Models.Menu
{
    /// <summary>
    /// A menu tile or row: its caption, its icon and where it leads.
    /// </summary>
    public class Menu
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string MenuUrl { get; set; }
        public MenuData MenuData { get; set; }
    }
}
