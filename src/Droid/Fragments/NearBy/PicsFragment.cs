/*
 * Shows a vertical list of pictures fetched through Helpers.Process.Data and opens a detail
 * fragment when one is tapped. picsFragment makes sure NativeHelper.geoLocation holds a position
 * before its view exists. In OnViewCreated it styles the shared activity toolbar and calls
 * GetPicsDataAsync, which runs the blocking fetch on a worker thread, deserializes the JSON into a
 * picsObject and hands its edge_location_to_media list to PicsAdapter. PicsAdapter loads each
 * thumbnail with Picasso and stores the row position in the image's Tag. OnClick reads that
 * position back and passes the serialized item to InstaDetailFragment under "detailed_data".
 */
using System;
using Android.Views;
using Android.Support.V4.App;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Content;
using Android.Support.V4.Content;
using RailApp.Helpers;
using System.Collections.Generic;
using HtmlAgilityPack;
using Android.Util;
using RailApp.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Square.Picasso;
using Microsoft.AppCenter.Crashes;

namespace RailApp.Droid.Fragments.NearBy
{
    public class picsFragment : Android.Support.V4.App.Fragment
    {
        RecyclerView recyclerview;
        RecyclerView.Adapter recyclerview_adapter;

        View viewx;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the hosting context is not an
            // AppCompatActivity, so this fragment can only be attached to one.
            appCompatActivity = (AppCompatActivity)context;
        }
        AppCompatActivity appCompatActivity;

        /// <summary>
        /// A null bundle leaves Arguments unset rather than empty.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            picsFragment fragment = new picsFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The shared location is only filled when nothing has set it yet, so a position stored
            // elsewhere is kept and the fixed coordinates act as a fallback.
            if (NativeHelper.geoLocation == null)
            {
                NativeHelper.geoLocation = new GeoLocation();
                NativeHelper.geoLocation.Latitude = 12.9591;
                NativeHelper.geoLocation.Longitude = 77.5981;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.pic_search, container, false);

        }



        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                MainActivity.Current.Title = "Pic Search";

                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loadingspinner).Visibility = Android.Views.ViewStates.Gone;
                var LLToolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.my_toolbarHome);
                if (LLToolbar != null)
                {
                    LLToolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(LLToolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }

                viewx = view;

                var fl = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.flProgressBar);

                // Both the first fetch and the refresh handler depend on flProgressBar existing
                // and having at least one child; otherwise the list stays empty and the refresh
                // button does nothing.
                if (fl != null && fl.ChildCount > 0)
                {
                    // The last child of the frame is checked, and the fetch starts only when it is
                    // non-null.
                    var LLView = fl.GetChildAt(fl.ChildCount - 1);
                    if (LLView != null)
                    {
                        GetPicsDataAsync(view);
                    }

                    view.FindViewById<ImageView>(Resource.Id.refreshBtn).Click += delegate
                    {
                        GetPicsDataAsync(view);
                    };
                }

            }
            catch (Exception aw)
            {
                // Errors during setup are logged and swallowed, so the fragment still shows its
                // inflated layout.
                NativeHelper.LogException("Error", aw);
            }
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await; the spinner is shown
        /// here and hidden at the end once the response has been handled.
        /// </summary>
        private async void GetPicsDataAsync(View view)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loadingspinner).Visibility = Android.Views.ViewStates.Visible;

            // The await resumes on the UI thread (ConfigureAwait(true)), which is required because
            // the code after it touches views.
            var result = await processCall(242, "0");

            // Only a response that NativeHelper.IsJson accepts and that is not the literal "Error"
            // is parsed; anything else leaves the current list untouched.
            if (NativeHelper.IsJson(result.ToString()) && result != "Error")
            {
                picsObject itemProfiles = Newtonsoft.Json.JsonConvert.DeserializeObject<picsObject>(result);
                if (itemProfiles.data != null)
                {
                    recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
                    RecyclerView.LayoutManager mLayoutManager = new GridLayoutManager(this.Context, 1);
                    // One span with orientation 1 (vertical), so pictures are stacked in a single
                    // column.
                    StaggeredGridLayoutManager layoutManager = new StaggeredGridLayoutManager(1, 1);
                    recyclerview.SetLayoutManager(layoutManager);
                    // Every refresh builds a new adapter over the freshly parsed list, replacing
                    // the previous one.
                    recyclerview_adapter =
                    new PicsAdapter(itemProfiles.data.edge_location_to_media, this.Context, view);
                    recyclerview.SetAdapter(recyclerview_adapter);
                }
                else
                {
                    // A response without data is reported to the user through its Message field.
                    NativeHelper.ShowToast(itemProfiles.Message);
                }
            }


            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.loadingspinner).Visibility = Android.Views.ViewStates.Gone;
        }

        private async Task<string> processCall(int mode, string data)
        {
            // Task.Run moves the synchronous Data call off the UI thread so the screen stays
            // responsive while it runs.
            return await Task.Run<string>(() =>
            {
                return Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);

        }
    }

    /// <summary>
    /// The adapter is also the click listener shared by every row's image.
    /// </summary>
    class PicsAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        List<RailApp.Services.EdgeLocationToMedias> data;
        Context context;

        View view;
        public PicsAdapter(List<RailApp.Services.EdgeLocationToMedias> edge_location_to_media, Context context, View view)
        {
            data = edge_location_to_media;
            this.context = context;
            this.view = view;
        }

        public override int ItemCount
        {
            get
            {
                // A null list is treated as empty, so the RecyclerView shows no rows instead of
                // throwing.
                if (data == null)
                    return 0;
                else
                    return data.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView viewHolder = holder as MyView;

            // Picasso shows the placeholder drawable until the thumbnail at thumbnail_src has
            // loaded into the image.
            Picasso.With(this.context).Load(data[position].thumbnail_src).Placeholder(Resource.Drawable.placeHolder).Into(viewHolder.Img);
            viewHolder.Img.SetOnClickListener(this);
            // The Tag is rewritten on every bind, so a recycled view always carries the position
            // of the row it currently shows; OnClick depends on this.
            viewHolder.Img.Tag = position;

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating with the parent gives the card correct layout parameters, while
            // attachToRoot false leaves adding it to the RecyclerView.
            View itemView = LayoutInflater.From(parent.Context).
                       Inflate(Resource.Layout.pics_card, parent, false);

            ImageView Img = itemView.FindViewById<ImageView>(Resource.Id.imageBtn);
            var vh = new MyView(itemView) { Img = Img };
            return vh;
        }



        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public ImageView Img { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }

        }

        public void OnClick(View v)
        {

            // Only taps on the imageBtn view act; any other view using this listener is ignored.
            if (v.Id == Resource.Id.imageBtn)
            {
                Bundle bundle = new Bundle();
                // The tapped item is passed as a JSON string because a Bundle cannot hold the
                // object itself.
                bundle.PutString("detailed_data", JsonConvert.SerializeObject(data[Convert.ToInt32(v.Tag)]));

                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, InstaDetailFragment.newInstance(bundle), true, null);
                });
            }
        }
    }


}
