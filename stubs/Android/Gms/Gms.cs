// Stands in for Google Play services as bound for Xamarin.Android: Maps (GoogleMap, markers, camera), the SMS
// Retriever (with its status) and the Java task API. The map keeps its camera and markers; a camera move settles at
// once and is followed by CameraIdle on the main thread, as when the real map stops moving.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;

namespace Android.Gms.Maps
{
    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(p => new CameraPosition(latLng, p.Zoom, p.Tilt, p.Bearing));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(p => new CameraPosition(latLng, zoom, p.Tilt, p.Bearing));

        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(p => position);

        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate(p => new CameraPosition(p.Target, zoom, p.Tilt, p.Bearing));
    }

    public class MapView : Android.Widget.FrameLayout
    {
        public MapView(Context context) : base(context)
        {
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        private readonly List<Marker> _markers = new List<Marker>();

        public event EventHandler CameraIdle;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);

        public IReadOnlyList<Marker> Markers => _markers;

        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
            Looper.MainLooper.Post(() => CameraIdle?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// This stub does no animation: the camera jumps to its new position at once and CameraIdle
        /// follows. Google Maps would move the camera over time before going idle.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position, options.Title, options.Snippet);
            _markers.Add(marker);
            return marker;
        }

        public void Clear() => _markers.Clear();

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;

        /// <summary>The user taps the info window of a marker.</summary>
        public void ClickInfoWindow(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);

            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// This stub ignores the image and returns a descriptor that carries no bitmap. Google Maps
        /// would draw the given image as the marker icon.
        /// </summary>
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor();

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor();
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position, string title, string snippet)
        {
            Position = position;
            Title = title;
            Snippet = snippet;
        }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }

    /// <summary>A Java task that has already succeeded: listeners are called on the main thread.</summary>
    public class Task : Java.Lang.Object
    {
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            Looper.MainLooper.Post(() => listener.OnSuccess(null));
            return this;
        }

        /// <summary>
        /// This stub never calls the listener, because its task always succeeds.
        /// </summary>
        public Task AddOnFailureListener(IOnFailureListener listener) => this;
    }
}

namespace Android.Gms.Common.Apis
{
    public class CommonStatusCodes : Java.Lang.Object
    {
        public const int Success = 0;
    }

    /// <summary>com.google.android.gms.common.api.Status as bound.</summary>
    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}

namespace Android.Gms.Auth.Api.Phone
{
    /// <summary>
    /// The SMS Retriever: a retriever started by StartSmsRetriever listens for five minutes for one SMS; the SMS
    /// that arrives in that time is broadcast to the app (SMS_RETRIEVED, with the status and the message) and
    /// ends the listening. Unlike the real one, it does not look for the app's hash in the message.
    /// </summary>
    public static class SmsRetriever
    {
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";
        public const string ExtraStatus = "com.google.android.gms.auth.api.phone.EXTRA_STATUS";

        private static readonly object Gate = new object();
        private static DateTime _listeningUntil = DateTime.MinValue;

        public static SmsRetrieverClient GetClient(Context context) => new SmsRetrieverClient();

        internal static void Listen()
        {
            lock (Gate)
            {
                _listeningUntil = DateTime.UtcNow.AddMinutes(5);
            }
        }

        /// <summary>An SMS reading <paramref name="message"/> arrives on the phone; false when no retriever was listening.</summary>
        public static bool DeliverSms(string message)
        {
            lock (Gate)
            {
                // Once the five minutes have passed, this stub broadcasts nothing. Play services
                // would instead send SMS_RETRIEVED with a timeout status.
                if (DateTime.UtcNow > _listeningUntil)
                {
                    return false;
                }
                _listeningUntil = DateTime.MinValue;
            }
            var intent = new Intent(SmsRetrievedAction)
                .PutExtra(ExtraStatus, new Android.Gms.Common.Apis.Statuses(Android.Gms.Common.Apis.CommonStatusCodes.Success))
                .PutExtra(ExtraSmsMessage, message);
            Android.App.Application.Context.SendBroadcast(intent);
            return true;
        }
    }

    public class SmsRetrieverClient : Java.Lang.Object
    {
        public Android.Gms.Tasks.Task StartSmsRetriever()
        {
            SmsRetriever.Listen();
            return new Android.Gms.Tasks.Task();
        }
    }
}
