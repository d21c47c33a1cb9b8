/*
 * Converts map camera data between the app's shared map types and the Google Maps Android types. A
 * shared camera update becomes a Google update that moves to its latitude and longitude at its
 * zoom, and a Google camera position becomes a shared position with the same target and zoom.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Maps;

namespace Syriria.Droid.Extensions
{
    /// <summary>
    /// Camera moves and positions between the shared map and the Google map.
    /// </summary>
    public static class MapExtensions
    {
        public static CameraUpdate ToAndroid(this Module.Core.Models.Maps.CameraUpdate cameraUpdate)
        {
            return CameraUpdateFactory.NewLatLngZoom(new LatLng(cameraUpdate.Position.Latitude, cameraUpdate.Position.Longitude), cameraUpdate.Zoom);
        }

        public static Module.Core.Models.Maps.CameraPosition ToXamarinForms(this Android.Gms.Maps.Model.CameraPosition cameraPosition)
        {
            return new Module.Core.Models.Maps.CameraPosition(new Position(cameraPosition.Target.Latitude, cameraPosition.Target.Longitude), cameraPosition.Zoom);
        }
    }
}
