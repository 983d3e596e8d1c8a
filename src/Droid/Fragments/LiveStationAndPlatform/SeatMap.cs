/*
 * Shows a list of coach classes and, when a row is tapped, opens HtmlFragment with that row's
 * seat-layout image. SeatMapAdapter supplies the list labels and codes from string-array
 * resources. GetSeatMapViewInfo turns the tapped position into an image file name, so the resource
 * order and the SEATMAPS order must agree. The inflated view is kept in rootView and reused
 * whenever the fragment's view is created again, while SetChairSeatMapViewInfo separately records
 * a chair-car layout choice in a bundle.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V7.Widget;
using RailApp.Services;
using Android.Content;
using RailApp.Helpers;
using RailApp.Droid.Fragments.Utility;
using Android.Graphics.Drawables;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.LiveStationAndPlatform
{
    public class SeatMap : Android.Support.V4.App.Fragment
    {
        private Context context;
        /// <summary>
        /// Inflated once and kept for the fragment's lifetime, so the list wiring and toolbar setup
        /// run only on the first OnCreateView.
        /// </summary>
        View rootView;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }
        public static Fragment newInstance(Bundle bundle)
        {
            var fragment = new SeatMap();

            // check if user has provided data
            if (bundle != null)
            {
                // set the arguments
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        /// <summary>
        /// Ordinals serve as indexes. Members 0 to 10 match rows of the seaticon list in
        /// GetSeatMapViewInfo, and members 11 to 16 are the chair-car values stored by
        /// SetChairSeatMapViewInfo; inserting or reordering members shifts all of these numbers.
        /// </summary>
        public enum SEATMAPS
        {
            SLEEPER,
            GARIB_RATH81,
            GARIB_RATH78,
            THREE_TIER_SLEEPER,
            TWO_TIER_SLEEPER,
            ONE_TIER_SLEEPER,
            CC_SHATABDI,
            EC_SHATABDI,
            SECOND_SITTING,
            FIRST_CLASS,
            DOUBLE_DECKER,
            CC_CHAIR_NORMAL,
            CC_CHAIR_SHATABDI,
            S2_NORMAL,
            S2_SHATABDI,
            EC_STB_DD,
            DOUBLE_D

        }

        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            // Without this flag, the fragment's OnCreateOptionsMenu and OnOptionsItemSelected
            // would not be called.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.fragment_browse_maps, container, false);
                MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.browse_maps);
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                Toolbar toolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }
                // Read from the same seaticon array that the adapter shows, so items[e.Position]
                // is the tapped row's label and becomes the page title.
                string[] items = MainActivity.Current.Resources.GetStringArray(Resource.Array.seaticon);
                var listView = (ListView)rootView.FindViewById(Resource.Id.listView1);
                listView.Adapter = new SeatMapAdapter(context);

                listView.ItemClick += (sender, e) =>
                 {
                     HTML_RequestData requestData = new HTML_RequestData();
                     // The row's image file name is passed as the request URL; e.g. row 2 gives
                     // garibrath78_seat.jpg.
                     requestData.URL = GetSeatMapViewInfo(e.Position);
                     requestData.Title = items[e.Position];
                     requestData.isSELROVEX = true;
                     MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, requestData), true);
                 };
                Droid.Fragments.Utility.ListUtils.setDynamicHeight(listView);
            }
            else
            {
                // On a later OnCreateView the cached view may still sit in its old parent; it is
                // detached first because Android refuses to add a view that already has a parent.
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);
            }
            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Compares the position with SEATMAPS ordinals 0 to 10; e.g. 6 equals CC_SHATABDI and
        /// yields cc_shatabdi.jpg. Any other position, including the chair-car members and negative
        /// values, leaves view null.
        /// </summary>
        public static string GetSeatMapViewInfo(int position)
        {
            string view = null;

            if (position == (int)SEATMAPS.SLEEPER)
            {
                view = "sleeper.jpg";
            }
            else if (position == (int)SEATMAPS.GARIB_RATH81)
            {
                view = "garibrath.jpg";
            }
            else if (position == (int)SEATMAPS.GARIB_RATH78)
            {
                view = "garibrath78_seat.jpg";
            }
            else if (position == (int)SEATMAPS.THREE_TIER_SLEEPER)
            {
                view = "three_tier_sleeper.jpg";
            }
            else if (position == (int)SEATMAPS.TWO_TIER_SLEEPER)
            {
                view = "two_tier_sleeper.jpg";
            }
            else if (position == (int)SEATMAPS.ONE_TIER_SLEEPER)
            {
                view = "one_tier_sleeper.jpg";
            }
            else if (position == (int)SEATMAPS.CC_SHATABDI)
            {
                view = "cc_shatabdi.jpg";
            }
            else if (position == (int)SEATMAPS.EC_SHATABDI)
            {
                view = "ecshatabdi.jpg";
            }
            else if (position == (int)SEATMAPS.SECOND_SITTING)
            {
                view = "second_seating.jpg";
            }
            else if (position == (int)SEATMAPS.FIRST_CLASS)
            {
                view = "firstclass.jpg";
            }
            else if (position == (int)SEATMAPS.DOUBLE_DECKER)
            {
                view = "double_decker.png";
            }

            return view;
        }

        /// <summary>
        /// Turns a chair-car list position into a SEATMAPS value stored under seat_view: 0 puts 11
        /// (CC_CHAIR_NORMAL) and 5 puts 16 (DOUBLE_D). Positions outside 0 to 5 add nothing, so the
        /// bundle keeps any seat_view it already had.
        /// </summary>
        public static void SetChairSeatMapViewInfo(int position, Bundle bundle)
        {
            if (position == 0)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.CC_CHAIR_NORMAL);
            }
            else if (position == 1)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.CC_CHAIR_SHATABDI);
            }
            else if (position == 2)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.S2_NORMAL);
            }
            else if (position == 3)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.S2_SHATABDI);
            }
            else if (position == 4)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.EC_STB_DD);
            }
            else if (position == 5)
            {
                bundle.PutInt("seat_view", (int)SEATMAPS.DOUBLE_D);
            }
        }


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first drops items left by the host or by earlier fragments before menu_main
            // is inflated.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.menu_main, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The home action returns to the first screen through MainActivity.goBackToFirst
                // on the UI thread and reports the item as handled; other items fall through to
                // the base class.
                case Resource.Id.action_home:
                    MainActivity.Current.RunOnUiThread(delegate
                    {
                        MainActivity.goBackToFirst(MainActivity.Current);
                    });
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }



    /// <summary>
    /// Holds two parallel string arrays, labels and codes, and shows both in each row; GetView
    /// indexes them with the same position, so codes must be at least as long as items.
    /// </summary>
    class SeatMapAdapter : BaseAdapter
    {
        String[] items;
        String[] codes;

        Context context;
        LayoutInflater inflater;

        public SeatMapAdapter(Context context)
        {
            this.context = context;
            inflater = LayoutInflater.From(context);
            items = context.Resources.GetStringArray(Resource.Array.seaticon);
            codes = context.Resources.GetStringArray(Resource.Array.seaticoncode);
        }

        /// <summary>
        /// Uses the browse_map_names arrays instead of seaticon; the string argument only selects
        /// this overload.
        /// </summary>
        public SeatMapAdapter(Context context, string data)
        {
            this.context = context;
            inflater = LayoutInflater.From(context);
            items = context.Resources.GetStringArray(Resource.Array.browse_map_names);
            codes = context.Resources.GetStringArray(Resource.Array.id_browse_map_names);
        }

        public override int Count
        {
            get
            {
                // The row count comes from items alone.
                return items.Length;
            }
        }


        //get item at the specified position
        // position – index of the item to get data from
        public override Java.Lang.Object GetItem(int position)
        {
            // No item object or id is provided; clicks in SeatMap work from the row position only.
            return null;
        }


        public override long GetItemId(int position)
        {
            return 0;
        }

        //get a view that displays the data at the specified position
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            if (convertView == null)
            {
                //inflate a layout that will be used to display the data on all list items
                view = inflater.Inflate(Resource.Layout.adapter_seat_map, null);
            }
            else
            {
                //reuse the layout created for another view that is no longer visible
                view = convertView;
            }

            // Each row shows the label in img_images and the code in txt_code.
            TextView myTextView = view.FindViewById<TextView>(Resource.Id.img_images);
            TextView myTextView1 = view.FindViewById<TextView>(Resource.Id.txt_code);
            myTextView.Text = items[position];
            myTextView1.Text = codes[position];
            return view;
        }
    }
}
