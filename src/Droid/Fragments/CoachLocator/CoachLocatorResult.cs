/*
 * Shows the coach positions for one train from the JSON that CoachLocator passes under
 * "coach_result". OnViewCreated deserializes it once, fills the train name and route header, and
 * hands the CoachPosition list to CoachResultAdapter, which binds one row per coach with its
 * position, class and code. The root view is kept in a field and reused when the fragment's view
 * is created again.
 */
using Android.OS;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services.Models;
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using RailApp.Services;
using RailApp.Droid.Adapters;
using Android.Support.V7.Widget;

namespace RailApp.Droid.Fragments.CoachLocator
{
    public class CoachLocatorResult : Fragment
    {
        /// <summary>
        /// Set in OnAttach, so the host must be an AppCompatActivity or the cast there throws.
        /// </summary>
        AppCompatActivity appCompatActivity;
        ActionBar actionBar;
        RecyclerView recyclerview;
        private View rootView = null;
        CoachResultAdapter coach_loacator;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.appCompatActivity = (AppCompatActivity)context;
        }

        /// <summary>
        /// The bundle should carry the "coach_result" JSON; with a null bundle, Arguments stay
        /// unset and OnViewCreated fills nothing.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            CoachLocatorResult coachLocator = new CoachLocatorResult();

            if (bundle != null)
            {
                coachLocator.Arguments = bundle;
            }

            return coachLocator;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// On a later call, the cached root view is detached from its old parent first, since a
        /// view that still has a parent cannot be added to a new container.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.activity_coach_locator_result_show, container, false);

            }
            else
            {
                var viewGroup = (ViewGroup)rootView.Parent;
                if (viewGroup != null)
                    viewGroup.RemoveView(rootView);
            }
            return rootView;
        }
        public override void OnViewCreated(View view, Bundle bndl)
        {
            base.OnViewCreated(view, bndl);

            try
            {
                // Hides the progress bar that CoachLocator showed before navigating here.
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Gone;
                Android.Support.V7.Widget.Toolbar toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                    appCompatActivity.SetSupportActionBar(toolbar);
                    actionBar = appCompatActivity.SupportActionBar;
                    actionBar.Title = MainActivity.Current.GetString(Resource.String.coachlocator_critext);
                    actionBar.SetDisplayHomeAsUpEnabled(true);
                }
                FrameLayout fragmentLayout = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.container);

                // Header views are looked up in the container's last child, taken to be this
                // fragment's view; with no children, nothing is filled.
                if (fragmentLayout != null && fragmentLayout.ChildCount > 0)
                {
                    if (Arguments != null)
                    {
                        // A missing key or malformed JSON throws here and ends in the catch below,
                        // leaving the screen empty.
                        CoachLocatorRootObject t1 = JsonConvert.DeserializeObject<CoachLocatorRootObject>(Arguments.GetString("coach_result"));
                        View fragmentView = (View)fragmentLayout.GetChildAt(fragmentLayout.ChildCount - 1);
                        if (fragmentView != null)
                        {
                            fragmentView.FindViewById<TextView>(Resource.Id.tv_route_name3).Text = t1.Data.TrainNo + " " + t1.Data.TrainName;
                            fragmentView.FindViewById<TextView>(Resource.Id.tv_status_from).Text = t1.Data.From;
                            fragmentView.FindViewById<TextView>(Resource.Id.tv_status_to).Text = t1.Data.To;

                            // The cast needs CoachPosition to be a List<CoachPosition> at run
                            // time; any other collection type throws and is logged below.
                            List<CoachPosition> list = (List<CoachPosition>)t1.Data.CoachPosition;
                            
                            recyclerview = view.FindViewById<RecyclerView>(Resource.Id.rv_CoachPositions);
                            SetRecyclerViewData(list);

                        }
                    }

                }
            }
            catch (Exception e)
            {
                System.Console.Write(e);
                NativeHelper.LogException("CoachLoacatorResult OnViewCreated", e);
            }
        }
        /// <summary>
        /// Builds a vertical layout manager and a new CoachResultAdapter on every call.
        /// </summary>
        private void SetRecyclerViewData(List<CoachPosition> list)
        {
            RecyclerView.LayoutManager manager = new Android.Support.V7.Widget.LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);

            recyclerview.SetLayoutManager(manager);

            coach_loacator = new CoachResultAdapter(list);

            recyclerview.SetAdapter(coach_loacator);

        }
    }

    /// <summary>
    /// Binds one row per CoachPosition item, in the order the list holds them.
    /// </summary>
    public class CoachResultAdapter : RecyclerView.Adapter
    {
        List<CoachPosition> list;

       
        public override int ItemCount
        {
            get
            {
                return list.Count;
            }
        }
        public CoachResultAdapter(List<CoachPosition> list)
        {
            this.list = list;
        }

        
        /// <summary>
        /// A failure while binding one row is logged and leaves that row's views as they were.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder _Viewholder = holder as ViewHolder;

            try
            {
                _Viewholder.CoachPos.Text = list[position].Position;
                _Viewholder.CoachClass.Text = list[position].Class;
                _Viewholder.CoachCode.Text = list[position].CoachCode;

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("CoachLoacatorAdapter OnBindViewHolder", e);
            }
        }
        /// <summary>
        /// The three text views are looked up once per holder here and reused on every bind.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_item_coach_result, parent, false);

            TextView CoachPos = itemView.FindViewById<TextView>(Resource.Id.tv_CoachPosition);
            TextView CoachClass = itemView.FindViewById<TextView>(Resource.Id.tv_CoachClass);
            TextView CoachCode = itemView.FindViewById<TextView>(Resource.Id.tv_coachCode);

            return new ViewHolder(itemView) { CoachPos = CoachPos, CoachClass=CoachClass,CoachCode=CoachCode};

        }
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public View Mainview { get; set; }
            public TextView CoachPos { get; set; }
            public TextView CoachClass { get; set; }
            public TextView CoachCode { get; set; }
            public ViewHolder(View mainview) : base(mainview)
            {
                Mainview = mainview;

            }
        }
    }
}
