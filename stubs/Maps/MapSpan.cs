// Stands in for Xamarin.Forms.Maps' MapSpan: the region a map shows, a centre and its height and width in degrees.
namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
