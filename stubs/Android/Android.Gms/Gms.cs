// Stand-in for Xamarin.GooglePlayServices (Ads, Common, Location, Maps). Ads never load (an ad request fails with
// "no fill"), maps draw nothing but keep the markers and polylines they were given, fused location and
// geofencing deliver the location the device host sets (Device.SetLocation).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Gms.Ads
{
    public class AdListener : Java.Lang.Object
    {
        public AdListener() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdLeftApplication() { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClicked() { }
        public virtual void OnAdImpression() { }
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        public const int ErrorCodeNoFill = 3;
        AdRequest() { }
        public sealed class Builder : Java.Lang.Object
        {
            public Builder() { }
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public sealed class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static AdSize Banner { get; } = new AdSize(320, 50);
        public static AdSize SmartBanner { get; } = new AdSize(-1, -2);
        public static AdSize MediumRectangle { get; } = new AdSize(300, 250);
        public static AdSize LargeBanner { get; } = new AdSize(320, 100);
        public int GetHeightInPixels(Context context) => (int)(Height * DisplayMetrics.DeviceDensity);
        public int GetWidthInPixels(Context context) => (int)(Width * DisplayMetrics.DeviceDensity);
    }

    /// <summary>The stand-in has no ad network: every load fails with "no fill".</summary>
    internal static class NoAds
    {
        internal static void Fail(AdListener listener) { if (listener != null) Host.Post(() => listener.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill)); }
    }

    public class BaseAdView : Android.Views.ViewGroup
    {
        public BaseAdView(Context context) : base(context) { }
        public BaseAdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdListener AdListener { get; set; }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public void LoadAd(AdRequest request) => NoAds.Fail(AdListener);
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
    }

    public class AdView : BaseAdView
    {
        public AdView(Context context) : base(context) { }
        public AdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class NativeExpressAdView : BaseAdView
    {
        public NativeExpressAdView(Context context) : base(context) { }
        public NativeExpressAdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public sealed class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public AdListener AdListener { get; set; }
        public string AdUnitId { get; set; }
        public bool IsLoaded => false;
        public bool IsLoading => false;
        public void LoadAd(AdRequest request) => NoAds.Fail(AdListener);
        public void Show() { }
    }

    public static class MobileAds
    {
        public static void Initialize(Context context) { }
        public static void Initialize(Context context, string applicationCode) { }
    }
}

namespace Android.Gms.Ads.Admanager
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class AdManagerAdRequest : Java.Lang.Object { }
}

namespace Android.Gms.Ads.Formats
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class NativeAdOptions : Java.Lang.Object { }
}

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0, ServiceMissing = 1, NetworkError = 7;
        public ConnectionResult(int statusCode) { ErrorCode = statusCode; }
        public int ErrorCode { get; }
        public string ErrorMessage => null;
        public bool HasResolution => false;
        public bool IsSuccess => ErrorCode == Success;
        public void StartResolutionForResult(Android.App.Activity activity, int requestCode) { }
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }
        internal string Name { get; }
    }

    public interface IResult { Statuses Status { get; } }

    public sealed class Statuses : Java.Lang.Object, IResult
    {
        public Statuses(int code) { StatusCode = code; }
        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == 0;
        public Statuses Status => this;
    }

    public class PendingResult : Java.Lang.Object
    {
        readonly IResult result;
        internal PendingResult(IResult result) { this.result = result; }
        public IResult Await() => result;
        public System.Threading.Tasks.Task<IResult> AsAsync() => System.Threading.Tasks.Task.FromResult(result);
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        readonly List<IConnectionCallbacks> callbacks;
        GoogleApiClient(List<IConnectionCallbacks> callbacks) { this.callbacks = callbacks; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }

        /// <summary>Connects at once (Play services are always there) and tells the callbacks on the UI thread.</summary>
        public void Connect()
        {
            if (IsConnected || IsConnecting) return;
            IsConnecting = true;
            Host.Post(() =>
            {
                if (!IsConnecting) return;
                IsConnecting = false;
                IsConnected = true;
                foreach (var c in callbacks.ToList()) c.OnConnected(null);
            });
        }
        public void Disconnect() { IsConnecting = false; IsConnected = false; }
        public void Reconnect() { Disconnect(); Connect(); }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<IConnectionCallbacks> callbacks = new List<IConnectionCallbacks>();
            public Builder(Context context) { }
            public Builder AddApi(Api api) => this;
            public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { callbacks.Add(listener); return this; }
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;
            public Builder EnableAutoManage(Android.Support.V4.App.FragmentActivity activity, IOnConnectionFailedListener listener) => this;
            public GoogleApiClient Build() => new GoogleApiClient(callbacks);
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public sealed class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100, PriorityBalancedPowerAccuracy = 102, PriorityLowPower = 104, PriorityNoPower = 105;
        LocationRequest() { }
        public static LocationRequest Create() => new LocationRequest();
        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; }
        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) => this;
        public LocationRequest SetMaxWaitTime(long millis) => this;
        public LocationRequest SetSmallestDisplacement(float meters) => this;
        public LocationRequest SetNumUpdates(int numUpdates) => this;
    }

    public interface IFusedLocationProviderApi
    {
        Android.Locations.Location GetLastLocation(GoogleApiClient client);
        PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
        PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    internal sealed class FusedLocationProvider : Java.Lang.Object, IFusedLocationProviderApi
    {
        public Android.Locations.Location GetLastLocation(GoogleApiClient client) => Host.CurrentLocation("fused");
        public PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
        {
            Host.AddFusedListener(listener);
            return new PendingResult(new Statuses(0));
        }
        public PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
        {
            Host.RemoveFusedListener(listener);
            return new PendingResult(new Statuses(0));
        }
    }

    public interface IGeofence
    {
        string RequestId { get; }
    }

    public static class Geofence
    {
        public const int GeofenceTransitionEnter = 1, GeofenceTransitionExit = 2, GeofenceTransitionDwell = 4;
        public const long NeverExpire = -1;
    }

    internal sealed class StandInGeofence : Java.Lang.Object, IGeofence
    {
        public string RequestId { get; set; }
        internal double Latitude, Longitude;
        internal float Radius;
        internal int Transitions;
        internal long ExpiresAt = long.MaxValue;
    }

    public sealed class GeofenceBuilder : Java.Lang.Object
    {
        readonly StandInGeofence g = new StandInGeofence();
        public GeofenceBuilder() { }
        public GeofenceBuilder SetRequestId(string requestId) { g.RequestId = requestId; return this; }
        public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius) { g.Latitude = latitude; g.Longitude = longitude; g.Radius = radius; return this; }
        public GeofenceBuilder SetExpirationDuration(long durationMillis) { g.ExpiresAt = durationMillis < 0 ? long.MaxValue : SystemClock.ElapsedRealtime() + durationMillis; return this; }
        public GeofenceBuilder SetTransitionTypes(int transitionTypes) { g.Transitions = transitionTypes; return this; }
        public GeofenceBuilder SetLoiteringDelay(int loiteringDelayMs) => this;
        public GeofenceBuilder SetNotificationResponsiveness(int ms) => this;
        public IGeofence Build()
        {
            if (g.RequestId == null) throw new Java.Lang.IllegalArgumentException("Request ID not set.");
            if (g.Transitions == 0) throw new Java.Lang.IllegalArgumentException("Transitions types not set.");
            return g;
        }
    }

    public sealed class GeofencingRequest : Java.Lang.Object
    {
        public const int InitialTriggerEnter = 1, InitialTriggerExit = 2, InitialTriggerDwell = 4;
        internal List<IGeofence> Geofences = new List<IGeofence>();
        internal int InitialTrigger = InitialTriggerEnter | InitialTriggerDwell;
        GeofencingRequest() { }
        public sealed class Builder : Java.Lang.Object
        {
            readonly GeofencingRequest r = new GeofencingRequest();
            public Builder() { }
            public Builder AddGeofence(IGeofence geofence) { r.Geofences.Add(geofence); return this; }
            public Builder AddGeofences(IList<IGeofence> geofences) { r.Geofences.AddRange(geofences); return this; }
            public Builder SetInitialTrigger(int initialTrigger) { r.InitialTrigger = initialTrigger; return this; }
            public GeofencingRequest Build() => r;
        }
    }

    public interface IGeofencingApi
    {
        PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest request, Android.App.PendingIntent pendingIntent);
        PendingResult RemoveGeofences(GoogleApiClient client, Android.App.PendingIntent pendingIntent);
        PendingResult RemoveGeofences(GoogleApiClient client, IList<string> geofenceRequestIds);
    }

    internal sealed class GeofencingApi : Java.Lang.Object, IGeofencingApi
    {
        public PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest request, Android.App.PendingIntent pendingIntent)
        {
            Host.AddGeofences(request, pendingIntent);
            return new PendingResult(new Statuses(0));
        }
        public PendingResult RemoveGeofences(GoogleApiClient client, Android.App.PendingIntent pendingIntent) { Host.RemoveGeofences(pendingIntent, null); return new PendingResult(new Statuses(0)); }
        public PendingResult RemoveGeofences(GoogleApiClient client, IList<string> ids) { Host.RemoveGeofences(null, ids); return new PendingResult(new Statuses(0)); }
    }

    public sealed class GeofencingEvent : Java.Lang.Object
    {
        internal const string ExtraTransition = "com.google.android.location.intent.extra.transition";
        internal const string ExtraIds = "com.google.android.location.intent.extra.geofence_list";
        internal const string ExtraLat = "com.google.android.location.intent.extra.lat";
        internal const string ExtraLon = "com.google.android.location.intent.extra.lon";
        GeofencingEvent() { }
        public static GeofencingEvent FromIntent(Intent intent)
        {
            var e = new GeofencingEvent();
            if (intent == null || !intent.HasExtra(ExtraTransition)) { e.HasError = true; e.ErrorCode = 1000; return e; }
            e.GeofenceTransition = intent.GetIntExtra(ExtraTransition, -1);
            e.TriggeringGeofences = (intent.GetStringArrayExtra(ExtraIds) ?? new string[0]).Select(id => (IGeofence)new StandInGeofence { RequestId = id }).ToList();
            e.TriggeringLocation = new Android.Locations.Location("fused") { Latitude = intent.GetDoubleExtra(ExtraLat, 0), Longitude = intent.GetDoubleExtra(ExtraLon, 0) };
            return e;
        }
        public bool HasError { get; private set; }
        public int ErrorCode { get; private set; }
        public int GeofenceTransition { get; private set; } = -1;
        public IList<IGeofence> TriggeringGeofences { get; private set; }
        public Android.Locations.Location TriggeringLocation { get; private set; }
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api("LocationServices.API");
        public static IFusedLocationProviderApi FusedLocationApi { get; } = new FusedLocationProvider();
        public static IGeofencingApi GeofencingApi { get; } = new GeofencingApi();
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => "lat/lng: (" + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
        public override bool Equals(object obj) => obj is LatLng l && l.Latitude == Latitude && l.Longitude == Longitude;
        public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
        public bool Contains(LatLng p) => p.Latitude >= Southwest.Latitude && p.Latitude <= Northeast.Latitude && p.Longitude >= Southwest.Longitude && p.Longitude <= Northeast.Longitude;
        public sealed class Builder : Java.Lang.Object
        {
            double s = double.MaxValue, w = double.MaxValue, n = double.MinValue, e = double.MinValue;
            bool any;
            public Builder() { }
            public Builder Include(LatLng point)
            {
                any = true;
                s = Math.Min(s, point.Latitude); n = Math.Max(n, point.Latitude);
                w = Math.Min(w, point.Longitude); e = Math.Max(e, point.Longitude);
                return this;
            }
            public LatLngBounds Build()
            {
                if (!any) throw new Java.Lang.IllegalStateException("no included points");
                return new LatLngBounds(new LatLng(s, w), new LatLng(n, e));
            }
        }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object { internal BitmapDescriptor(string what) { What = what; } internal string What { get; } }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f, HueGreen = 120f, HueBlue = 240f, HueAzure = 210f, HueOrange = 30f;
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor("@" + (AppResources.NameOf(resourceId) ?? resourceId.ToString()));
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor("bitmap");
        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("default");
        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor("default");
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public MarkerOptions() { }
        internal LatLng PositionValue;
        internal string TitleValue, SnippetValue;
        internal BitmapDescriptor IconValue;
        public MarkerOptions SetPosition(LatLng latlng) { PositionValue = latlng; return this; }
        public MarkerOptions SetTitle(string title) { TitleValue = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { SnippetValue = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { IconValue = icon; return this; }
        public MarkerOptions Anchor(float u, float v) => this;
        public MarkerOptions Draggable(bool draggable) => this;
        public MarkerOptions Visible(bool visible) => this;
        public MarkerOptions InvokeZIndex(float z) => this;
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions o) { Position = o.PositionValue; Title = o.TitleValue; Snippet = o.SnippetValue; }
        internal Android.Gms.Maps.GoogleMap Map;
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool IsInfoWindowShown { get; private set; }
        public string Id => "m" + GetHashCode();
        public void ShowInfoWindow() { IsInfoWindowShown = true; Map?.InfoWindowShown(this); }
        public void HideInfoWindow() => IsInfoWindowShown = false;
        public void Remove() => Map?.RemoveMarker(this);
        public void SetIcon(BitmapDescriptor icon) { }
    }

    public sealed class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> Points = new List<LatLng>();
        internal int ColorValue;
        internal float WidthValue = 10f;
        public PolylineOptions() { }
        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
        public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
        public PolylineOptions AddAll(IEnumerable<LatLng> points) { Points.AddRange(points); return this; }
        public PolylineOptions InvokeColor(int color) { ColorValue = color; return this; }
        public PolylineOptions InvokeWidth(float width) { WidthValue = width; return this; }
        public PolylineOptions Geodesic(bool geodesic) => this;
    }

    public sealed class Polyline : Java.Lang.Object
    {
        internal Polyline(PolylineOptions o) { Points = o.Points.ToList(); Color = o.ColorValue; }
        internal Android.Gms.Maps.GoogleMap Map;
        public IList<LatLng> Points { get; set; }
        public int Color { get; set; }
        public void Remove() => Map?.RemovePolyline(this);
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float? zoom) { Target = target; Zoom = zoom; }
        internal LatLng Target { get; }
        internal float? Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(latLng, null);
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(bounds.Center, null);
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding) => new CameraUpdate(bounds.Center, null);
        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(position.Target, position.Zoom);
        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate(null, zoom);
        public static CameraUpdate ZoomIn() => new CameraUpdate(null, null);
        public static CameraUpdate ZoomOut() => new CameraUpdate(null, null);
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        internal UiSettings() { }
        public bool ZoomControlsEnabled { get; set; }
        public bool CompassEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
        public bool MapToolbarEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public void SetAllGesturesEnabled(bool enabled) { }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1, MapTypeSatellite = 2, MapTypeTerrain = 3, MapTypeHybrid = 4;

        public interface IOnMarkerClickListener { bool OnMarkerClick(Marker marker); }
        public interface IOnInfoWindowClickListener { void OnInfoWindowClick(Marker marker); }
        public interface IOnMapClickListener { void OnMapClick(LatLng point); }
        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs { public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; } public bool Handled { get; set; } public Marker Marker { get; } }
        public class InfoWindowClickEventArgs : EventArgs { public InfoWindowClickEventArgs(Marker marker) { Marker = marker; } public Marker Marker { get; } }
        public class MapClickEventArgs : EventArgs { public MapClickEventArgs(LatLng point) { Point = point; } public LatLng Point { get; } }

        internal readonly List<Marker> Markers = new List<Marker>();
        internal readonly List<Polyline> Polylines = new List<Polyline>();
        IOnMarkerClickListener markerListener;
        IInfoWindowAdapter infoAdapter;
        internal GoogleMap() { }

        public UiSettings UiSettings { get; } = new UiSettings();
        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public bool TrafficEnabled { get; set; }
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2f, 0, 0);
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<MapClickEventArgs> MapClick;

        public Marker AddMarker(MarkerOptions options) { var m = new Marker(options) { Map = this }; Markers.Add(m); return m; }
        public Polyline AddPolyline(PolylineOptions options) { var p = new Polyline(options) { Map = this }; Polylines.Add(p); return p; }
        internal void RemoveMarker(Marker m) => Markers.Remove(m);
        internal void RemovePolyline(Polyline p) => Polylines.Remove(p);
        public void Clear() { Markers.Clear(); Polylines.Clear(); InfoWindow = null; }
        public void MoveCamera(CameraUpdate update) => Move(update);
        public void AnimateCamera(CameraUpdate update) => Move(update);
        public void AnimateCamera(CameraUpdate update, int durationMs, Java.Lang.Object callback) => Move(update);
        void Move(CameraUpdate u) => CameraPosition = new CameraPosition(u.Target ?? CameraPosition.Target, u.Zoom ?? CameraPosition.Zoom, 0, 0);
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => markerListener = listener;
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) { }
        public void SetOnMapClickListener(IOnMapClickListener listener) { }
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoAdapter = adapter;
        public void SetMapStyle(Java.Lang.Object style) { }
        public void SetPadding(int left, int top, int right, int bottom) { }

        internal View InfoWindow;
        internal void InfoWindowShown(Marker m) => InfoWindow = infoAdapter?.GetInfoWindow(m) ?? infoAdapter?.GetInfoContents(m);

        /// <summary>A tap on a marker: the listener may consume it, else its info window opens.</summary>
        internal void TapMarker(Marker m)
        {
            bool handled = markerListener != null && markerListener.OnMarkerClick(m);
            if (!handled && MarkerClick != null) { var e = new MarkerClickEventArgs(false, m); MarkerClick(this, e); handled = e.Handled; }
            if (!handled) m.ShowInfoWindow();
        }
    }

    public class MapView : Android.Widget.FrameLayout
    {
        GoogleMap map;
        public MapView(Context context) : base(context) { }
        public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal GoogleMap Map => map;
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap();
            Host.Post(() => callback.OnMapReady(map));
        }
        public void OnCreate(Bundle savedInstanceState) { }
        public void OnStart() { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnStop() { }
        public void OnDestroy() { }
        public void OnLowMemory() { }
        public void OnSaveInstanceState(Bundle outState) { }
    }

    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        GoogleMap map;
        public static SupportMapFragment NewInstance() => new SupportMapFragment();
        public void GetMapAsync(IOnMapReadyCallback callback) { map ??= new GoogleMap(); Host.Post(() => callback.OnMapReady(map)); }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(inflater.Context);
    }

    public static class MapsInitializer
    {
        public static int Initialize(Context context) => 0;
    }
}
