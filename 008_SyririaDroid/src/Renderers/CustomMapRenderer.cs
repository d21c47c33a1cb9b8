/*
 * Draws a CustomMap on Google Maps on Android. OnElementChanged stores the shared control, and
 * OnMapReady, which needs that stored control, wires the native map events and the control's
 * OnMoveCamera request; when the element is replaced, those subscriptions are removed. Camera
 * moves go from the control to the native map, idle camera positions go back through
 * SendCameraIdled, every marker gets the same scaled icon, and info window contents come from a
 * layout filled with the marker's title and snippet.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Syriria.Droid.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Module.Core.Controls;
using Module.Core.Models.Maps;
using System.Collections.Generic;
using Point = System.Drawing.Point;
using Xamarin.Forms.Platform.Android;
using AndroidApplication = Android.App.Application;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Module.Core.Controls.CustomMap), typeof(Syriria.Droid.Renderers.CustomMapRenderer))]
namespace Syriria.Droid.Renderers
{
    public class CustomMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        CustomMap customMap;
        List<CustomPin> customPins;

        public CustomMapRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            // customMap still holds the old element here, since it is reassigned only below, so
            // its OnMoveCamera handler is the one removed.
            if (e.OldElement != null)
            {
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
                NativeMap.CameraIdle -= OnCameraIdle;
                customMap.OnMoveCamera -= OnMoveCamera;
            }

            if (e.NewElement != null)
            {
                customMap = (CustomMap)e.NewElement;
                customPins = customMap.CustomPins;
            }
        }

        private void OnMoveCamera(object sender, Module.Core.Models.Maps.CameraUpdate e)
        {
            try
            {
                // Camera requests that arrive before the native map exists are dropped; conversion
                // or move errors are only written to the console.
                if (NativeMap == null)
                    return;

                NativeMap.MoveCamera(e.ToAndroid());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            NativeMap.InfoWindowClick += OnInfoWindowClick;
            NativeMap.CameraIdle += OnCameraIdle;
            // With this renderer as adapter, Google Maps calls GetInfoWindow and GetInfoContents
            // whenever a marker's info window opens.
            NativeMap.SetInfoWindowAdapter(this);
            customMap.OnMoveCamera += OnMoveCamera;
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);

            var originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icons8_mountain_64);
            // The drawable is decoded at its resource size and scaled to 150 by 150 pixels,
            // without filtering.
            Bitmap smallMarker = Bitmap.CreateScaledBitmap(originalBitmap, 150, 150, false);

            marker.SetIcon(BitmapDescriptorFactory.FromBitmap(smallMarker));

            // Both bitmaps are disposed after the icon descriptor is made, so one pair is released
            // for each marker created.
            smallMarker.Dispose();
            originalBitmap.Dispose();

            return marker;
        }

        private void OnCameraIdle(object sender, EventArgs e)
        {
            customMap.SendCameraIdled(NativeMap.CameraPosition.ToXamarinForms());
        }

        //open wazeor google maps app if press on info window
        private void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            if (e.Marker != null)
            {
                // The destination is the marker's own coordinates, and the call waits until the
                // launch request completes.
                var location = new Location(e.Marker.Position.Latitude, e.Marker.Position.Longitude);
                var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving};

                Xamarin.Essentials.Map.OpenAsync(location, options).Wait();
            }
        }


        public Android.Views.View GetInfoContents(Marker marker)
        {
            // Inflating with a null parent gives a detached view; if no inflater is available,
            // null is returned and Google Maps shows its default contents.
            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as Android.Views.LayoutInflater;
            if (inflater != null)
            {
                Android.Views.View view;

                view = inflater.Inflate(Resource.Layout.maps_marker, null);

                var title = view.FindViewById<TextView>(Resource.Id.marker_title);
                var content = view.FindViewById<TextView>(Resource.Id.marker_snippet);

                if (title != null)
                {
                    title.Text = marker.Title;
                }

                if (content != null)
                {
                    content.Text = marker.Snippet;
                }

                return view;
            }
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Returning null keeps the default window frame, so the view from GetInfoContents is
            // shown inside it.
            return null;
        }
    }
}
