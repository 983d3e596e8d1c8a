/*
 * Maps places of one category around a point and shows details for a tapped place. OnCreate builds
 * a GoogleApiClient for fused location, and OnResume connects it. OnConnected takes the centre
 * from the last known location or NativeHelper.geoLocation, puts its address in the search box and
 * calls GetNearByPlacesAsync, whose Places nearby search FillMap draws as markers. Picking an
 * autocomplete suggestion re-centres and repeats that search, and tapping a result marker fetches
 * its details into a CustomInfoWindowGoogleMap. Every web call goes through DownloadString, which
 * turns any failure into the string "Exception".
 */
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;
using RailApp.Helpers;
using RailApp.Services;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using SupportToolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.NearBy
{
    public class NearByMapFragment : Fragment, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, 
         Android.Gms.Location.ILocationListener, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener
    {
        /// <summary>
        /// Kept across view recreation: OnCreateView hands the same view back instead of inflating
        /// a new one.
        /// </summary>
        View rootView;
        AppCompatActivity appCompatActivity;
        ActionBar actionBar;
        AutoCompleteTextView actv;
        Context context;

        /// <summary>
        /// Endpoints of the Places web service; each request appends its own parameters and then
        /// "&amp;key=" with this value.
        /// </summary>
        const string strGoogleApiKey = "YOUR_GOOGLE_API_KEY";
        const string strAutoCompleteGoogleApi = "https://maps.googleapis.com/maps/api/place/autocomplete/json?input=";
        const string strNearbyUrl = "https://maps.googleapis.com/maps/api/place/nearbysearch/json?";
        const string strPlaceLatLong = "https://maps.googleapis.com/maps/api/place/details/json?";

        /// <summary>
        /// Raw JSON of the latest autocomplete, nearby search and place-details replies. FillMap
        /// parses nearByPlaces again, so it must hold the latest nearby reply when FillMap runs.
        /// </summary>
        string autoCompleteOptions,nearByPlaces,placeInfo;
        /// <summary>
        /// Parallel arrays rebuilt on each reply: entry i of the suggestion text matches entry i of
        /// the place ids, which lets the item-click handler turn a dropdown position into a place
        /// id.
        /// </summary>
        string[] strPredictiveText,placeIdArray;
        ArrayAdapter adapter;
        GoogleMapPlaceClass objMapClass;
        int index;
        GoogleMap googleMap;
        GoogleApiClient mGoogleApiClient;
        Android.Gms.Location.LocationRequest mLocationRequest;
        /// <summary>
        /// Centre of the search; a zero in either value is treated by OnConnected as no location
        /// found.
        /// </summary>
        double currentLatitude, currentLongitude;
        MapView mapView;
        /// <summary>
        /// Places type string derived from the nearby_type argument in OnViewCreated.
        /// </summary>
        string searchType;
        /// <summary>
        /// Drawable id from the adapter's Tag; FillMap scales it to 30 by 30 pixels as the icon of
        /// every result marker.
        /// </summary>
        int image_id;
        TextView errorText;
       public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
            // Saved for ContextCompat in FillMap and for the info window, which inflates through
            // it as an Activity.
            this.context = context;
        }

        public static Fragment newInstance(Bundle bundle)
        {
            var newFragment = new NearByMapFragment();
            if (bundle != null)
            {
                newFragment.Arguments = bundle;
            }
            return newFragment as Fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Built once here; OnResume connects it and OnPause disconnects it.
            mGoogleApiClient = new GoogleApiClient.Builder(MainActivity.Current)
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .AddApi(Android.Gms.Location.LocationServices.API)
                .Build();

            // Balanced-power updates every six minutes, never faster than once a minute. They are
            // requested only when no last location exists.
            mLocationRequest = Android.Gms.Location.LocationRequest.Create()
                .SetPriority(Android.Gms.Location.LocationRequest.PriorityBalancedPowerAccuracy)
                .SetInterval(UPDATE_INTERVAL_IN_MILLISECONDS)
                .SetFastestInterval(FAST_INTERVAL_CEILING_IN_MILLISECONDS)
                .SetMaxWaitTime(MAX_WAIT_TIME_IN_MILLISECONDS); // Wait until 30 minutes passed before delivering location updates.
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // A view can have only one parent, so the reused view is detached from its old
            // container before being returned again.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.nearbyfragmentmaplayout, container, false);
            }

            else
            {
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);
            }
            return rootView;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            try
            {
                var arguments = Arguments;
                if (arguments != null)
                {
                    // Maps the category name to a Places type. "Police Stations" is split at the
                    // space and its first word lowercased to "police", two names have fixed types,
                    // and any other name is lowercased with spaces turned into underscores, so
                    // "Bus Station" becomes "bus_station".
                    if (arguments.GetString("nearby_type").Equals("Police Stations"))
                    {
                        string[] typeArray = arguments.GetString("nearby_type").Split(' ');
                        searchType = typeArray[0].ToLower();
                    }
                    else if (arguments.GetString("nearby_type").Equals("Local Govt Office"))
                    {
                        searchType = "local_government_office";
                    }
                    else if (arguments.GetString("nearby_type").Equals("Gurudwara"))
                    {
                        searchType = "place_of_worship";
                    }
                    else
                    {
                        searchType = arguments.GetString("nearby_type").ToLower().Replace(' ', '_');
                    }
                    image_id = arguments.GetInt("image_id");
                    View progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress);
                    progressBar.Visibility = ViewStates.Gone;

                    SupportToolbar toolbar;
                    toolbar = appCompatActivity.FindViewById<SupportToolbar>(Resource.Id.toolBar);

                    if (toolbar != null)
                    {
                        toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                        appCompatActivity.SetSupportActionBar(toolbar);
                        actionBar = appCompatActivity.SupportActionBar;
                        actionBar.Title = "Nearby " + arguments.GetString("nearby_type");
                        actionBar.SetDisplayHomeAsUpEnabled(true);
                    }
                    errorText = (TextView)rootView.FindViewById(Resource.Id.locationErrorLabel);
                    mapView = (MapView)rootView.FindViewById(Resource.Id.map);
                    // MapView needs its host's lifecycle calls forwarded by hand before the map
                    // will load.
                    mapView.OnCreate(savedInstanceState);
                    mapView.OnResume();
                    try
                    {
                        MapsInitializer.Initialize(MainActivity.Current.ApplicationContext);
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(e);
                    }
                    // OnMapReady stores the map later; until then googleMap is null.
                    mapView.GetMapAsync(this);

                    // The reused view keeps the handlers attached on its first pass.
                    if (actv != null)
                        return;

                    ImageView ivClose = (ImageView)view.FindViewById(Resource.Id.ivClose);
                    // actv is assigned further down, but this handler runs only after a click, by
                    // which time it is set. Emptying the text also raises TextChanged.
                    ivClose.Click += delegate
                    {
                        if (actv.Text != String.Empty)
                        {
                            actv.Text = "";
                        }
                    };

                    actv = view.FindViewById<AutoCompleteTextView>(Resource.Id.myAutoComplete);
                    actv.ItemClick += AutoCompleteOption_ClickAsync;
                    // Each text change sends a new autocomplete request. A failed download returns
                    // early and keeps the previous suggestions, while a failure parsing the reply
                    // shows a toast.
                    actv.TextChanged += async (sender, e) =>
                    {
                        try
                        {
                            autoCompleteOptions = await DownloadString(strAutoCompleteGoogleApi + actv.Text + "&key=" + strGoogleApiKey);
                            if (autoCompleteOptions == "Exception")
                            {
                                return;
                            }
                            objMapClass = JsonConvert.DeserializeObject<GoogleMapPlaceClass>(autoCompleteOptions);
                            System.Console.WriteLine(objMapClass.status);
                            // Both arrays are sized to this reply, so a later click position
                            // indexes the suggestions the dropdown currently shows.
                            strPredictiveText = new string[objMapClass.predictions.Count];
                            placeIdArray = new string[objMapClass.predictions.Count];
                            index = 0;
                            foreach (Prediction singlePrediction in objMapClass.predictions)
                            {
                                strPredictiveText[index] = singlePrediction.description;
                                placeIdArray[index] = singlePrediction.place_id;
                                index++;
                            }
                            adapter = new ArrayAdapter<string>(MainActivity.Current, Android.Resource.Layout.SimpleDropDownItem1Line, strPredictiveText);
                            actv.Adapter = adapter;
                        }
                        catch
                        {
                            NativeHelper.ShowToast("Unable to process at this moment!!!");
                        }

                    };

                }
            }
            catch (System.Exception exception)
            { System.Console.Write(exception); }
        }

        /// <summary>
        /// Hides the keyboard, looks up the chosen suggestion's coordinates through place details,
        /// moves the centre there, clears every marker and runs the nearby search again. Nothing
        /// changes when the box is empty or the details call fails.
        /// </summary>
        private async void AutoCompleteOption_ClickAsync(object sender, AdapterView.ItemClickEventArgs e)
        {
            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(actv.WindowToken, HideSoftInputFlags.NotAlways);
            if (actv.Text != String.Empty)
            {
                var strPlaceId = placeIdArray[Array.IndexOf(strPredictiveText, adapter.GetItem(e.Position).ToString())];
                placeInfo = await DownloadString(strPlaceLatLong + "placeid=" + strPlaceId + "&key=" + strGoogleApiKey);
                if (placeInfo != "Exception" && !String.IsNullOrEmpty(placeInfo))
                {
                    PlacesRootObject objResult = JsonConvert.DeserializeObject<PlacesRootObject>(placeInfo);
                    currentLatitude = objResult.result.geometry.location.lat;
                    currentLongitude = objResult.result.geometry.location.lng;
                    googleMap.Clear();
                    GetNearByPlacesAsync();
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Connecting on every resume makes OnConnected run again, and it repeats the search.
            mGoogleApiClient.Connect();
        }

        public override void OnPause()
        {
            base.OnPause();
            if (mGoogleApiClient.IsConnected)
            {
                // Updates are removed before disconnecting, because this fragment is registered as
                // the listener on this client.
                Android.Gms.Location.LocationServices.FusedLocationApi.RemoveLocationUpdates(mGoogleApiClient, this);
                mGoogleApiClient.Disconnect();
            }
        }

        public void OnConnected(Bundle connectionHint)
        {
            try
            {
                // When no last location exists, updates are requested instead. OnLocationChanged
                // only stores coordinates, so the fix it delivers is not searched until the next
                // OnConnected.
                Android.Locations.Location mLastLocation = Android.Gms.Location.LocationServices.FusedLocationApi.GetLastLocation(mGoogleApiClient);
                if (mLastLocation == null)
                {
                    Android.Gms.Location.LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, mLocationRequest, this);
                }
                else
                {
                    currentLatitude = mLastLocation.Latitude;
                    currentLongitude = mLastLocation.Longitude;
                    
                }

                // Zero in either coordinate counts as unknown, so the fallback is
                // NativeHelper.geoLocation, which NearByAdapter checked for null before opening
                // this screen.
                if (currentLatitude != 0 && currentLongitude != 0)
                {
                    // The box is filled with the geocoded address only when it is empty, so text
                    // already there is kept.
                    if (TextUtils.IsEmpty(actv.Text))
                    {
                        Address address = getAddress(currentLatitude, currentLongitude);
                        if (address != null)
                        {
                            actv.Text = address.GetAddressLine(0);
                        }
                    }
                    GetNearByPlacesAsync();
                }
                else
                {
                    //geo location
                    GeoLocation location = NativeHelper.geoLocation;
                    currentLatitude = location.Latitude;
                    currentLongitude = location.Longitude;

                    if (TextUtils.IsEmpty(actv.Text))
                    {
                        Address address = getAddress(location.Latitude, location.Longitude);
                        if (address != null)
                        {
                            actv.Text = address.GetAddressLine(0);
                        }
                    }
                    GetNearByPlacesAsync();
                }
            }
            catch (Exception exception) { NativeHelper.LogException("NearByFragment OnConnected", exception); }
        }

        private async void GetNearByPlacesAsync()
        {
            var nearByBuilder = new StringBuilder(strNearbyUrl);
            // For a centre of 28.6, 77.2 and type "hospital", the query becomes
            // location=28.6,77.2&radius=5000&types=hospital&sensor=true, followed by the key.
            nearByBuilder.Append("location=" + currentLatitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + currentLongitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            nearByBuilder.Append("&radius=" + 5000);
            nearByBuilder.Append("&types=" + searchType);
            nearByBuilder.Append("&sensor=true");
            nearByPlaces = await DownloadString(nearByBuilder.ToString() + "&key=" + strGoogleApiKey);
            if (nearByPlaces != "Exception")
            {
                PlacesRootObject placeResult = JsonConvert.DeserializeObject<PlacesRootObject>(nearByPlaces);
                // Markers are drawn only for status OK; any other status leaves the map unchanged
                // without a message.
                if (placeResult.status.Equals("OK"))
                {
                    FillMap();
                }
            }
            else
            {
                // IsAdded guards GetString, which needs the fragment attached to an activity.
                if (IsAdded)
                {
                    NativeHelper.ShowToast(GetString(Resource.String.strError404));
                }
            }
        }

        /// <summary>
        /// Timings for mLocationRequest in milliseconds: thirty minutes, six minutes and one
        /// minute.
        /// </summary>
        const long MAX_WAIT_TIME_IN_MILLISECONDS = 1000 * 60 * 30;
        const long UPDATE_INTERVAL_IN_MILLISECONDS = 6 * 60 * 1000;
        const long FAST_INTERVAL_CEILING_IN_MILLISECONDS = 60 * 1000;

        public void OnConnectionSuspended(int cause)
        {
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            // Failures that carry a resolution are ignored; the others are only logged with their
            // error code.
            if (!result.HasResolution)
            {
                Log.Error("Error","Location services connection failed with code " + result.ErrorCode);
            }
        }

        /// <summary>
        /// Stores the new fix only; it neither redraws markers nor starts a search.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            currentLatitude = location.Latitude;
            currentLongitude = location.Longitude;
        }

        /// <summary>
        /// Any failure becomes the sentinel "Exception", so callers compare against that string
        /// instead of catching.
        /// </summary>
        private async Task<string> DownloadString(string strUri)
        {
            using (WebClient webclient = new WebClient())
            {
                try
                {
                    var result = await webclient.DownloadStringTaskAsync(strUri);
                    System.Console.WriteLine(result);
                    return result;
                }
                catch
                {
                    return "Exception";
                }
            }
        }

        /// <summary>
        /// The map arrives asynchronously after GetMapAsync. FillMap, the suggestion click's Clear
        /// and the info window setup all use this field.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            this.googleMap = googleMap;
            googleMap.UiSettings.ZoomControlsEnabled = true;
        }

        private void FillMap()
        {
            if (IsAdded)
            {
                // Collects every marker so the camera can be fitted around the centre and all
                // results together.
                List<Marker> markers = new List<Marker>();
                LatLng currentLocationLatLng = new LatLng(Convert.ToDouble(currentLatitude), Convert.ToDouble(currentLongitude));
                // The centre marker gets no Tag, which OnMarkerClick uses to show its address
                // snippet instead of fetching details.
                Marker markerCurrent = googleMap.AddMarker(new MarkerOptions().SetPosition(currentLocationLatLng).SetSnippet(actv.Text.ToString()));
                markers.Add(markerCurrent);
                // The category icon is scaled to 30 by 30 once and shared by every result marker.
                // The drawable must be a BitmapDrawable for the cast.
                Bitmap imageBitMap = Bitmap.CreateScaledBitmap(((BitmapDrawable)ContextCompat.GetDrawable(context, image_id)).Bitmap, 30, 30, false);
                if (nearByPlaces != null && nearByPlaces != "Exception")
                {
                    PlacesRootObject placeResult = JsonConvert.DeserializeObject<PlacesRootObject>(nearByPlaces);

                    for (int i = 0; i < placeResult.results.Count; i++)
                    {
                        LatLng latLong = new LatLng(Convert.ToDouble(placeResult.results[i].geometry.location.lat), Convert.ToDouble(placeResult.results[i].geometry.location.lng));

                        var marker = googleMap.AddMarker(new MarkerOptions().SetPosition(latLong).SetTitle(placeResult.results[i].name).SetIcon(BitmapDescriptorFactory.FromBitmap(imageBitMap)));
                        googleMap.SetOnMarkerClickListener(this);
                        // This place id is what GetPlaceDetailsAsync sends to the details endpoint
                        // when the marker is tapped.
                        marker.Tag = placeResult.results[i].place_id;
                        markers.Add(marker);
                    }
                }
                LatLngBounds.Builder builder = new LatLngBounds.Builder();
                foreach (Marker m in markers)
                {
                    builder.Include(m.Position);
                }

                // Zero padding fits the bounds to the edges of the map view; the camera moves
                // there at once and then animates to the same update.
                CameraUpdate cu = CameraUpdateFactory.NewLatLngBounds(builder.Build(), 0);
                googleMap.MoveCamera(cu);
                googleMap.AnimateCamera(cu);
            }
        }

        /// <summary>
        /// Returns the first geocoder match, or null when the lookup throws, including when it
        /// finds nothing and indexing the empty list throws.
        /// </summary>
        public Address getAddress(double latitude, double longitude)
        {
            Geocoder geocoder = new Geocoder(MainActivity.Current, Java.Util.Locale.Default);
            try
            {
                return geocoder.GetFromLocation(latitude, longitude, 1)[0];
            }
            catch (Exception e) { System.Console.WriteLine(e); }
            return null;
        }

        /// <summary>
        /// Returning true consumes the tap, so the map's default centring and info window do not
        /// run. Result markers open their window only after their details arrive.
        /// </summary>
        public bool OnMarkerClick(Marker marker)
        {
            if (marker.Tag != null)
            {
                GetPlaceDetailsAsync(marker);

            }
            else
            {
                marker.ShowInfoWindow();
            }
            return true;
        }

        /// <summary>
        /// Fetches details for the tapped place. For a JSON reply carrying a result, it installs a
        /// new info window adapter built from that result and then shows the window. The adapter is
        /// set on the whole map, so it serves whichever marker opens an info window next.
        /// </summary>
        private async void GetPlaceDetailsAsync(Marker marker)
        {
            try
            {
                string placeDetails = await DownloadString(strPlaceLatLong + "placeid=" + marker.Tag.ToString() + "&key=" + strGoogleApiKey);

                if (!String.IsNullOrEmpty(placeDetails))
                {
                    if (NativeHelper.IsJson(placeDetails))
                    {
                        PlacesRootObject objResult = JsonConvert.DeserializeObject<PlacesRootObject>(placeDetails);
                        if (placeDetails != "Exception" && placeDetails != null)
                        {
                            if (objResult.result != null)
                            {
                                Result result = objResult.result;
                                CustomInfoWindowGoogleMap infoWindow = new CustomInfoWindowGoogleMap(this.context, result);
                                googleMap.SetInfoWindowAdapter(infoWindow);
                                marker.ShowInfoWindow();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                NativeHelper.LogException("NearbyMapFragment -->" + placeInfo, exception);
            }
        }

        /// <summary>
        /// Clears items left by other screens before inflating this screen's location menu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.menu_location, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The search item is consumed with no further action; every other item goes to the
                // base handler.
                case Resource.Id.action_search:
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }

    /// <summary>
    /// Builds the complete info window for a marker from one place-details Result captured at
    /// construction.
    /// </summary>
    public class CustomInfoWindowGoogleMap : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        Context context;
        Result result;

        public CustomInfoWindowGoogleMap(Context context, Result result)
        {
            this.context = context;
            this.result = result;
        }

        public View GetInfoContents(Marker marker)
        {
            // The map asks GetInfoWindow first and uses this only when that returns null, so it is
            // not consulted here.
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {

            // The context is the fragment's attached context, cast to Activity to reach its
            // inflater.
            View view = ((Android.App.Activity)context).LayoutInflater.Inflate(Resource.Layout.infowindowlayout, null);

            TextView tv = (TextView)view.FindViewById(Resource.Id.infowindow_text);
            TextView name = (TextView)view.FindViewById(Resource.Id.infowindow_txtViewName);
            TextView address = (TextView)view.FindViewById(Resource.Id.infowindow_txtViewAddress);

            ImageView image = (ImageView)view.FindViewById(Resource.Id.infowindow_img_icon);
            Android.Support.V7.Widget.AppCompatRatingBar ratingBar = view.FindViewById<Android.Support.V7.Widget.AppCompatRatingBar>(Resource.Id.infowindow_ratingBar);
            TextView ratingCount = (TextView)view.FindViewById(Resource.Id.infowindow_txtViewRatingCount);
            TextView phoneNumber = (TextView)view.FindViewById(Resource.Id.infowindow_txtViewPhone);
            TextView businessPage = (TextView)view.FindViewById(Resource.Id.infowindow_txtViewWebsite);
            Button btnDirection = (Button)view.FindViewById(Resource.Id.infowindow_button);

            name.Text = result.name;
            tv.Text = result.name;
            address.Text = result.vicinity;
            // A rating of 0 counts as no rating: the bar is hidden and the count reads "Not
            // Available". A rating of 4.3 shows as "4.3" with 4.3 stars filled.
            if (result.rating != 0)
            {
                ratingCount.Text = result.rating.ToString();
                ratingBar.Rating = (float)result.rating;
            }
            else
            {
                ratingBar.Visibility = ViewStates.Gone;
                ratingCount.Text = "Not Available";
            }
            if (result.formatted_phone_number != null)
            {
                phoneNumber.Text = result.international_phone_number;
            }
            else if (result.international_phone_number != null)
            {
                phoneNumber.Text = result.formatted_phone_number;
            }
            else
            {
                phoneNumber.Text = "";
            }
            // The website row is hidden only when there is no website; otherwise it keeps the
            // layout's own text.
            if (result.website == null)
            {
                businessPage.Visibility = ViewStates.Gone;
            }
            Picasso.With(context).Load(result.icon).Into(image);
            btnDirection.Click += delegate
              {
                  NativeHelper.ShowToast("get direction click");
              };
            return view;
        }

    }
}
