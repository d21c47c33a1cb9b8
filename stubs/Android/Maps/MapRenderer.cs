// Stands in for Xamarin.Forms.Maps.Android's MapRenderer: a Forms Map shown on a Google map. The map is ready at
// as soon as the main thread is free (OnMapReady), pins become markers through CreateMarker, and a new visible region moves the camera.
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>
    {
        protected GoogleMap NativeMap;

        public MapRenderer(Context context) : base(context)
        {
        }

        protected override MapView CreateNativeControl() => new MapView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                ((INotifyCollectionChanged)e.OldElement.Pins).CollectionChanged -= OnPinsChanged;
                NativeMap = null;
            }
            if (e.NewElement != null)
            {
                ((INotifyCollectionChanged)e.NewElement.Pins).CollectionChanged += OnPinsChanged;
                var element = e.NewElement;
                // In this stub the map comes from a post to the main thread, not from
                // MapView.GetMapAsync as in Xamarin.Forms. The check drops the map if the element
                // has changed in the meantime.
                Looper.MainLooper.Post(() =>
                {
                    if (Element == element)
                    {
                        OnMapReady(new GoogleMap());
                    }
                });
            }
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            NativeMap = map;
            AddPins();
            MoveToVisibleRegion();
        }

        protected virtual MarkerOptions CreateMarker(Pin pin)
        {
            return new MarkerOptions()
                .SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude))
                .SetTitle(pin.Label)
                .SetSnippet(pin.Address);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Map.VisibleRegion))
            {
                MoveToVisibleRegion();
            }
        }

        /// <summary>The user drags the map so that it is centred on the given point.</summary>
        public void Pan(double latitude, double longitude)
        {
            NativeMap?.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(latitude, longitude)));
        }

        public GoogleMap Native => NativeMap;

        private void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e) => AddPins();

        private void AddPins()
        {
            if (NativeMap == null || Element == null)
            {
                return;
            }
            NativeMap.Clear();
            foreach (var pin in Element.Pins)
            {
                NativeMap.AddMarker(CreateMarker(pin));
            }
        }

        private void MoveToVisibleRegion()
        {
            var region = Element?.VisibleRegion;
            if (NativeMap == null || region == null)
            {
                return;
            }
            // Xamarin.Forms fits the region's bounds, but this stub derives the zoom from the
            // longitude span and keeps it within 2..21. For example, a 0.35-degree span gives
            // log2(360 / 0.35) ≈ 10.0.
            var zoom = (float)System.Math.Max(2, System.Math.Min(21, System.Math.Log(360 / System.Math.Max(region.LongitudeDegrees, 1e-6), 2)));
            NativeMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(region.Center.Latitude, region.Center.Longitude), zoom));
        }
    }
}
