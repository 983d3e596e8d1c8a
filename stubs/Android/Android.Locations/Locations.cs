// Stand-in for Mono.Android's Android.Locations: a LocationManager whose providers deliver the location the
// device host sets (Device.SetLocation); Geocoder finds no addresses (no geocoding service here).
using System;
using System.Collections.Generic;
using Android.OS;
using AndroidStandIn;

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
    public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2, Low = 1, Medium = 2, High = 3 }
    public enum Power { NoRequirement = 0, Low = 1, Medium = 2, High = 3 }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [Android.Runtime.GeneratedEnum] Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; Time = Java.Lang.JavaSystem.CurrentTimeMillis(); }
        public Location(Location l) { Provider = l.Provider; Latitude = l.Latitude; Longitude = l.Longitude; Accuracy = l.Accuracy; Time = l.Time; }
        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; } = 10f;
        public float Bearing { get; set; }
        public float Speed { get; set; }
        public long Time { get; set; }
        public bool HasAccuracy => true;
        public float DistanceTo(Location dest) => (float)Host.DistanceMeters(Latitude, Longitude, dest.Latitude, dest.Longitude);
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            if (results != null && results.Length > 0) results[0] = (float)Host.DistanceMeters(startLatitude, startLongitude, endLatitude, endLongitude);
        }
        public override string ToString() => "Location[" + Provider + " " + Latitude + "," + Longitude + "]";
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
        public bool AltitudeRequired { get; set; }
        public bool CostAllowed { get; set; } = true;
    }

    public sealed class LocationManager : Java.Lang.Object
    {
        internal static readonly LocationManager Instance = new LocationManager();
        LocationManager() { }
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";
        public IList<string> AllProviders => new List<string> { PassiveProvider, GpsProvider, NetworkProvider };
        public IList<string> GetProviders(bool enabledOnly) => AllProviders;
        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider || provider == PassiveProvider;
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => criteria != null && criteria.Accuracy == Accuracy.Fine ? GpsProvider : NetworkProvider;
        public Location GetLastKnownLocation(string provider) => Host.CurrentLocation(provider);
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => Host.AddLocationListener(listener, provider);
        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper) => Host.AddLocationListener(listener, provider);
        public void RemoveUpdates(ILocationListener listener) => Host.RemoveLocationListener(listener);
    }

    public class Address : Java.Lang.Object
    {
        public Address(Java.Util.Locale locale) { }
        readonly List<string> lines = new List<string>();
        public int MaxAddressLineIndex => lines.Count - 1;
        public string GetAddressLine(int index) => index >= 0 && index < lines.Count ? lines[index] : null;
        public void SetAddressLine(int index, string line) { while (lines.Count <= index) lines.Add(null); lines[index] = line; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string AdminArea { get; set; }
        public string CountryName { get; set; }
        public string PostalCode { get; set; }
        public string FeatureName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Android.Content.Context context) { }
        public Geocoder(Android.Content.Context context, Java.Util.Locale locale) { }
        public static bool IsPresent => false;
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => System.Threading.Tasks.Task.FromResult(GetFromLocation(latitude, longitude, maxResults));
        public IList<Address> GetFromLocationName(string locationName, int maxResults) => new List<Address>();
    }
}
