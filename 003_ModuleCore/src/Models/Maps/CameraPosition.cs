using Xamarin.Forms.Maps;

namespace Module.Core.Models.Maps
{
    /// <summary>
    /// Where the map camera rests: the position at its centre and the zoom level.
    /// </summary>
    public class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }
        public double Zoom { get; }
    }
}
