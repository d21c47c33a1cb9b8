using Xamarin.Forms.Maps;

namespace Module.Core.Models.Maps
{
    /// <summary>
    /// A pin of the custom map.
    /// </summary>
    public class CustomPin : Pin
    {
    }
}
