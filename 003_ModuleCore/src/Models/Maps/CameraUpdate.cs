using Xamarin.Forms.Maps;

namespace Module.Core.Models.Maps
{
    /// <summary>
    /// A move of the map camera to a position at a zoom level.
    /// </summary>
    public class CameraUpdate
    {
        public CameraUpdate(Position position, int zoom)
        {
            Position = position;
            Zoom = zoom;
        }

        public Position Position { get; }
        public int Zoom { get; }
    }
}
