/*
 * Shows one train's route on a Google map. OnCreateView reads the route JSON from the fragment
 * arguments under "route_data", creates the MapView and asks it for its map. When OnMapReady
 * fires, FillMap plots every stop that has coordinates. Each plotted stop gets a marker: the start
 * pin for the first, the end pin when i reaches the last list index, and a plain pin otherwise.
 * One polyline joins all the plotted stops, and the camera is then fitted to the markers. A failed
 * route response leaves the stop list unset and shows the service message instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Newtonsoft.Json;
using RailApp.Droid;
using RailApp.Helpers;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Route
{
    public class RouteMap : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {
        /// <summary>
        /// Set only in OnMapReady; FillMap draws on it, so nothing may use it before the map
        /// callback has run.
        /// </summary>
        private GoogleMap GMap;
        /// <summary>
        /// Stops taken from the parsed route; assigned in OnCreateView only when the response
        /// reports success and carries a stop list.
        /// </summary>
        private List<RouteListObjectsList> latlongList;
        private View rootView;
        private MapView mapView;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }
        /// <summary>
        /// Factory used by the route list screen, which passes its own arguments bundle so
        /// "route_data" is found here; a null bundle leaves Arguments unset.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            RouteMap newFragment = new RouteMap();
            if (bundle != null)
            {
                newFragment.Arguments = bundle;
            }
            return newFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           

            rootView = inflater.Inflate(Resource.Layout.route_map, container, false);
            // Gets the MapView from the XML layout and creates it
            mapView = (MapView)rootView.FindViewById(Resource.Id.mapView);
            // The MapView is hosted directly in this layout, so the fragment forwards lifecycle
            // calls to it, starting with OnCreate and the saved state.
            mapView.OnCreate(savedInstanceState);
            mapView.OnResume();// needed to get the map to display immediately


            try
            {
                // A failure here is only logged, so the view is still returned and the map is
                // still requested.
                MapsInitializer.Initialize(MainActivity.Current.ApplicationContext);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // OnMapReady is delivered on the main thread, which stays busy in this method until it
            // returns, so latlongList is assigned below before FillMap reads it.
            mapView.GetMapAsync(this);
            RouteObjects route = JsonConvert.DeserializeObject<RouteObjects>(Arguments.GetString("route_data", ""));
            // Only a successful response with a stop list is kept. A response that fails any of
            // these checks shows its message instead, and a null route does neither.
            if (route != null && route.Status && route.Data != null && route.Data.RouteListObjectsList != null)
            {
                latlongList = route.Data.RouteListObjectsList;

            }
            else if (route != null)
            {
                NativeHelper.ShowToast(route.Message);
            }

            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {



        }


        public override void OnStart()
        {
            base.OnStart();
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

        public override void OnDestroyView()
        {
            mapView?.OnDestroy();
            base.OnDestroyView();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            mapView?.OnLowMemory();
        }

        public override void OnStop()
        {
            base.OnStop();

        }

        /// <summary>
        /// Map callback: turns on the zoom buttons and draws the route at once, since the stop list
        /// was prepared in OnCreateView.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.ZoomControlsEnabled = true;
            FillMap();

        }

        /// <summary>
        /// Walks the stops in order and builds one polyline and one marker per stop that has
        /// coordinates. Stops whose latitude or longitude is null or "0" are skipped and do not
        /// advance i, so titles number only the plotted stops, starting at 0. Example: for stops A
        /// (has coordinates), B ("0","0") and C (has coordinates), the titles read "0. A" and "1.
        /// C". C sits at list index 2 but i is 1, so it gets the plain pin rather than the end pin.
        /// </summary>
        private void FillMap()
        {
            try
            {
                var opts = new PolylineOptions();
                opts.InvokeColor(Android.Support.V4.Content.ContextCompat.GetColor(MainActivity.Current, Resource.Color.route_map_color));
                opts.InvokeWidth(3);
                List<Marker> MarkerList = new List<Marker>();
                int i = 0;
                foreach (var latlon in latlongList)
                {
                    if (latlon.Lattitude != null && latlon.Lattitude != "0" && latlon.Longitude != null && latlon.Longitude != "0")
                    {
                        var latlng = new LatLng(Convert.ToDouble(latlon.Lattitude, CultureInfo.InvariantCulture), Convert.ToDouble(latlon.Longitude, CultureInfo.InvariantCulture));
                        opts.Add(latlng);

                        // The first plotted stop gets the start pin. The title shows the running
                        // number, name and code, and the snippet shows the times, halt and
                        // distance.
                        if (i == 0)
                        {
                            var mrkrOptions = new MarkerOptions()
                                .SetPosition(latlng)
                                .SetTitle(i.ToString() + ". " + latlon.StationName + " (" + latlon.StationCode + ")")
                                .SetSnippet("Arr: " + latlon.ArrivalTime + "  Dep: " + latlon.DepartureTime + "  Halt: " + latlon.HaltTime + "  Dist: " + latlon.Distance)
                                .SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.mappin_start));
                            MarkerList.Add(GMap.AddMarker(mrkrOptions));
                        }
                        else if (i == latlongList.Count - 1)
                        {

                            var mrkrOptions6 = new MarkerOptions()
                                .SetPosition(latlng)
                                .SetTitle(i.ToString() + ". " + latlon.StationName + " (" + latlon.StationCode + ")")
                                .SetSnippet("Arr: " + latlon.ArrivalTime + "  Dep: " + latlon.DepartureTime + "  Halt: " + latlon.HaltTime + "  Dist: " + latlon.Distance)
                                .SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.mappin_end));
                            MarkerList.Add(GMap.AddMarker(mrkrOptions6));

                        }
                        else
                        {
                            var mrkrOptions1 = new MarkerOptions()
                                            .SetPosition(latlng)
                                            .SetTitle(i.ToString() + ". " + latlon.StationName + " (" + latlon.StationCode + ")")
                                            .SetSnippet("Arr: " + latlon.ArrivalTime + "  Dep: " + latlon.DepartureTime + "  Halt: " + latlon.HaltTime + "  Dist: " + latlon.Distance);
                            MarkerList.Add(GMap.AddMarker(mrkrOptions1));
                        }

                        i++;
                    }
                }


                // Added after the loop so the line joins every plotted stop in list order.
                GMap.AddPolyline(opts);

                // The bounds cover every marker. With no plotted stop, Build throws and the catch
                // logs it, leaving the camera where it was.
                var builder = new LatLngBounds.Builder();
                foreach (var m in MarkerList)
                {
                    builder.Include(m.Position);
                }
                var bounds = builder.Build();
                int padding = 0; // offset from edges of the map in pixels
                var cu = CameraUpdateFactory.NewLatLngBounds(bounds, padding);
                // The same update is applied at once and then again as an animation.
                GMap.MoveCamera(cu);
                GMap.AnimateCamera(cu);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

    }
}
