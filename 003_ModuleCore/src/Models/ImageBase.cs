namespace Module.Core.Models
{
    /// <summary>
    /// A picture sent to a service, with its file name.
    /// </summary>
    public class ImageBase
    {
        public byte[] DataArray { get; set; }
        public string ImageName { get; set; }
    }
}
