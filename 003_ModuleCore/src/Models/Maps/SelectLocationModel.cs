using System;
using System.Threading.Tasks;
using Module.Core.Models.GoogleMaps;

namespace Module.Core.Models.Maps
{
    /// <summary>
    /// Sets up the location picker: its title, whether an area (rather than an address) is asked
    /// for, and what runs with the chosen place.
    /// </summary>
    public class SelectLocationModel
    {
        public bool IsArea { get; set; }
        public string TitleLabel { get; set; }
        public Func<GoogleReverseGeocoding, Task> NextCommand { get; set; }
    }
}
