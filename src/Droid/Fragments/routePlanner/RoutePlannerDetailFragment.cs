/*
 * Shows the legs of a planned route that the route planner hands over as JSON.
 * RoutePlannerDetailFragment sets the activity title and toolbar and hides the shared progress
 * bar. Then, only if the main frame already holds a child, it reads the "route_data" argument as a
 * list of RouteDetailObject and uses just the first element. It collapses whitespace in the route
 * summary, gives the first four legs a turn icon and color pair in a fixed order, and binds the
 * legs through Route_Adapter in a single-column staggered grid. Any exception while building the
 * screen is logged, and the view is left partly filled.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;
using static Android.Widget.CompoundButton;
using RailApp.Services;
using System.Text;
using Android.Graphics;
using System.Text.RegularExpressions;

namespace RailApp.Droid.Fragments.routePlanner
{
    public class RoutePlannerDetailFragment : Android.Support.V4.App.Fragment
    {
    	View viewx;
    	RecyclerView recyclerview;
        RecyclerView.Adapter recyclerview_adapter;
        AppCompatActivity appCompatActivity;
        /// <summary>
        /// Runs before OnViewCreated. The cast throws if the hosting context is not an
        /// AppCompatActivity.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity) context;
        }

        /// <summary>
        /// A null bundle leaves Arguments unset. OnViewCreated then reads Arguments, and the
        /// resulting exception is caught and logged.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            RoutePlannerDetailFragment fragment = new RoutePlannerDetailFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.RoutePlanDetail_layout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                MainActivity.Current.Title = "Route Results";
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = Android.Views.ViewStates.Gone;
                var toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                // The toolbar belongs to MainActivity, so each time this view is created the
                // fragment recolors it, installs it again as the support action bar and turns on
                // the up arrow.
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }



                viewx = view;
                var mainFrame = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.frameLayout);
                // The route is shown only when the activity's main frame exists and has at least
                // one child. Otherwise the layout stays empty.
                if (mainFrame != null && mainFrame.ChildCount > 0 && mainFrame.GetChildAt(mainFrame.ChildCount - 1) != null)
                {
                    string text = Arguments.GetString("route_data", "");
                    if (!text.Equals(""))
                    {
                        List<RouteDetailObject> responseList = JsonConvert.DeserializeObject<List<RouteDetailObject>>(text);
                        if (responseList != null)
                        {

                            // Runs of spaces, tabs or newlines become one space, e.g. "Pune  \n
                            // Mumbai" becomes "Pune Mumbai".
                            responseList[0].RouteText = Regex.Replace(responseList[0].RouteText, @"\s+", " ");

                            view.FindViewById<TextView>(Resource.Id.mainRoutTxt).Text = responseList[0].RouteText;

                            List<RouteExtras> extraslist = new List<RouteExtras>();

                            // Style i goes to leg i: left turn, right turn, up and down icons,
                            // each with a background color string and a text color string that
                            // Route_Adapter parses.
                            extraslist.Add(new RouteExtras { ImgId = Resource.Drawable.turn_left, BackClr = "#fff0f5", TextClr = "#a52b2b" });
                            extraslist.Add(new RouteExtras { ImgId = Resource.Drawable.turn_right, BackClr = "#fffaf0", TextClr = "#d2691e" });
                            extraslist.Add(new RouteExtras { ImgId = Resource.Drawable.turn_top, BackClr = "#f0f8ff", TextClr = "#1a196f" });
                            extraslist.Add(new RouteExtras { ImgId = Resource.Drawable.turn_down, BackClr = "#fafad2", TextClr = "#a0522d" });

                            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerView1);

                            // This loop gives extras only to legs 0 to 3, in the order the four
                            // styles were added.
                            for (int i = 0; i < Math.Min(4, responseList[0].TravelRouteDetail.Count); i++)
                            {
                                responseList[0].TravelRouteDetail[i].extras = extraslist[i];
                            }
                            RecyclerView.LayoutManager recyclerview_layoutmanger = new GridLayoutManager(Context, 1);
                            RecyclerView.LayoutManager recyclerview_layoutmanger1 = new StaggeredGridLayoutManager(1, Android.Support.V7.Widget.StaggeredGridLayoutManager.Vertical);
                            // A one-span vertical staggered grid lays the legs out as a single
                            // column.
                            recyclerview.SetLayoutManager(recyclerview_layoutmanger1);

                            // The adapter receives the first route's own leg list, so it binds the
                            // extras set above.
                            recyclerview_adapter = new Route_Adapter(responseList[0].TravelRouteDetail, Context, view);

                            recyclerview.SetAdapter(recyclerview_adapter);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Helpers.NativeHelper.LogException("Error", e);
            }

        }
    }

    /// <summary>
    /// Binds each TravelRouteDetail leg. The leg's extras entry supplies the icon and colors, and
    /// the leg itself supplies the station names, hours and price.
    /// </summary>
    class Route_Adapter : RecyclerView.Adapter
    {
        List<TravelRouteDetail> data;
        Context context;
        View view;

        public Route_Adapter(List<TravelRouteDetail> ed, Context context, View view)
        {
            data = ed;
            this.context = context;
            this.view = view;
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public LinearLayout Ll { get; set; }
            public ImageView Img { get; set; }
            public TextView FromStn { get; set; }
            public TextView StnTime { get; set; }
            public TextView StnFare { get; set; }
            public TextView ToStn { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
        public override int ItemCount
        {
            get { return data.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            

            // Picasso loads the drawable resource id from extras into the icon and shows the
            // placeholder until that image is set.
            if (data[position].extras != null)
            {
            Picasso.With(context)
               .Load(data[position].extras.ImgId)
                .Placeholder(Resource.Drawable.image_placeholder)
                .Into(view.Img);
            }
            view.FromStn.Text = data[position].FromStation;
            view.ToStn.Text = data[position].ToStation;

            // The background tints the whole row layout, and both station names share one text
            // color, so each leg takes its look from a single extras entry.
            if (data[position].extras != null)
            {
            view.Ll.SetBackgroundColor(Android.Graphics.Color.ParseColor(data[position].extras.BackClr));
            view.FromStn.SetTextColor(Android.Graphics.Color.ParseColor(data[position].extras.TextClr));
            view.ToStn.SetTextColor(Android.Graphics.Color.ParseColor(data[position].extras.TextClr));
            }

            view.StnTime.Text = data[position].RouteHours;
            view.StnFare.Text = data[position].RoutePrice;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.card_view_Route_detail, parent, false);

            var ll = itemView.FindViewById<LinearLayout>(Resource.Id.bcr_layout);
            var imgIcon = itemView.FindViewById<ImageView>(Resource.Id.PNR_status_icon);

            var FromStn = itemView.FindViewById<TextView>(Resource.Id.FromStnTxt);
            var ToStn = itemView.FindViewById<TextView>(Resource.Id.ToStnTxt);
            // The time field is looked up under TimeTxt and stored as StnTime, which
            // OnBindViewHolder fills with RouteHours.
            var TrainGrp = itemView.FindViewById<TextView>(Resource.Id.TimeTxt);
            var StnFare = itemView.FindViewById<TextView>(Resource.Id.FareTxt);

            MyView view = new MyView(itemView)
            {
                FromStn = FromStn,
                ToStn = ToStn,
                Img = imgIcon,
                StnFare = StnFare,
                StnTime = TrainGrp,
                Ll = ll
            };

            return view;
        }
    }
}
