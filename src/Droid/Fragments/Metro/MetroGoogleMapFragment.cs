/*
 * Shows one metro route on a Google map. The route arrives as a serialized MetroDatum under the
 * "SearchMetroRoute" argument, the same key the search screen uses for a single route. When
 * GetMapAsync calls back, OnMapReady keeps the map, and FillMap places a marker for each stop,
 * joins the stops with a line and fits the camera to the markers.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using static Android.Gms.Maps.GoogleMap;
using Fragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.Metro
{
    public class MetroGoogleMapFragment : Fragment, IOnMapReadyCallback
    {
        private GoogleMap GMap;
        private View fragmentView;
        private MetroDatum Data;
        private MapView mapView;

        public static Fragment newInstance(Bundle bundle)
        {
            MetroGoogleMapFragment metroGoogleMapFrag = new MetroGoogleMapFragment();
            if (bundle != null) { metroGoogleMapFrag.Arguments = bundle; }
            return metroGoogleMapFrag;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view and its MapView are kept across recreation, but the map request runs
            // every time.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.activity_metro_map, null);

                mapView = (MapView)fragmentView.FindViewById(Resource.Id.mapView);
                // MapView needs the host's lifecycle forwarded to it. OnCreate is forwarded once
                // here; resume, pause and destroy are forwarded by the overrides below.
                mapView.OnCreate(savedInstanceState);
            }
            // An initialization failure is logged and printed but not rethrown, so the map request
            // still goes ahead.
            try { MapsInitializer.Initialize(MainActivity.Current.ApplicationContext); }
            catch (Exception ex) { NativeHelper.LogException("MetoGoogleMapFragment OnCreateView", ex); Console.WriteLine(ex); }
            mapView.GetMapAsync(this);

            var arguments = this.Arguments;
            if (arguments != null)
            {
                Data = JsonConvert.DeserializeObject<MetroDatum>(arguments.GetString("SearchMetroRoute"));
            }

            return fragmentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            mapView?.OnResume();
        }

        public override void OnPause()
        {
            mapView?.OnPause();
            base.OnPause();
        }

        public override void OnDestroy()
        {
            mapView?.OnDestroy();
            base.OnDestroy();
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.ZoomControlsEnabled = true;
            FillMap();

        }
        private void FillMap()
        {
            PolylineOptions po = new PolylineOptions();


            po.InvokeColor(Android.Support.V4.Content.ContextCompat.GetColor(Context, Resource.Color.line));
            po.InvokeWidth(3f);

            List<Marker> markers = new List<Marker>();
            int i = 0;

            try
            {
                // Only stops whose latitude and longitude are both above zero are drawn. Other
                // stops add no point or marker and do not advance i.
                foreach (var route in Data.Route)
                {
                    if (route.Latitude > 0 && route.Latitude != 0 && route.Longitude > 0 && route.Longitude != 0)
                    {
                        LatLng position;
                        position = new LatLng(route.Latitude, route.Longitude);
                        po.Add(position);

                        // i counts drawn stops: the first gets the source icon, the stop whose
                        // count equals the last index of Data.Route gets the destination icon, and
                        // the rest get the grey train icon.
                        if (i == 0)
                        {
                            //Src
                            Marker srcMarker = GMap.AddMarker(new Android.Gms.Maps.Model.MarkerOptions().SetPosition(position).SetTitle(route.StopName).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.gmap_marker)));
                            markers.Add(srcMarker);
                        }
                        else if (i == Data.Route.Count - 1)
                        {
                            //Dest
                            Marker destMarker = GMap.AddMarker(new Android.Gms.Maps.Model.MarkerOptions().SetPosition(position).SetTitle(route.StopName).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.gmap_marker_destination)));
                            markers.Add(destMarker);
                        }
                        else
                        {
                            Marker Marker = GMap.AddMarker(new Android.Gms.Maps.Model.MarkerOptions().SetPosition(position).SetTitle(route.StopName).SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.gmap_grey_train)));
                            markers.Add(Marker);
                        }
                        i = i + 1;
                    }
                }

                GMap.AddPolyline(po);

                // The bounds cover only the placed markers. With none, Build throws; a null Data
                // also fails earlier. Either way the catch logs the error and the camera does not
                // move.
                LatLngBounds.Builder builder = new LatLngBounds.Builder();
                foreach (Marker m in markers)
                    builder.Include(m.Position);
                LatLngBounds bounds = builder.Build();
                int padding = 0; // offset from edges of the map in pixels
                CameraUpdate cu = CameraUpdateFactory.NewLatLngBounds(bounds, padding);
                GMap.MoveCamera(cu);
                GMap.AnimateCamera(cu);
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("MetoGoogleMapFragment FillMap", ex);
                Console.WriteLine(ex);
            }
        }
    }
}
