// Stands in for Xamarin.Forms.Maps' Pin: a labelled marker at a position.
namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Generic,
        Place
    }

    public class Pin
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public PinType Type { get; set; }

        public Position Position { get; set; }
    }
}
