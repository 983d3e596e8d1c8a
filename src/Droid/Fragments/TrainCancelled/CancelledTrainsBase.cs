/*
 * Hosts a two-tab pager whose pair of screens depends on the cancelOrRescheduled argument: fully
 * and partially cancelled trains, or rescheduled and diverted trains. On first view creation it
 * makes the activity's toolbar the action bar with a mode-specific title and an up button. It then
 * builds the two child fragments and their titles and hands both arrays to CancelTrainsAdapter
 * through the child fragment manager. The TabLayout is bound to the ViewPager so tabs and pages
 * stay in step, and the soft keyboard is hidden when the view is destroyed.
 */
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Util;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using Newtonsoft.Json;
using System;

namespace RailApp.Droid.Fragments.TrainCancelled
{
    public class CancelledTrainsBase : Fragment, ViewPager.IOnPageChangeListener
    {

        private Android.Support.V7.Widget.Toolbar toolbar;
        private ActionBar actionBar;
        private ViewPager viewPager;
        private TabLayout tablayout;
        private CancelOrRescheduled cancelOrRescheduled;
        /// <summary>
        /// Set in OnAttach, where the cast assumes the host activity is an AppCompatActivity. It is
        /// used for the action bar and the keyboard service.
        /// </summary>
        private AppCompatActivity appCompatActivity;
        private Context context;
        private View fragmentView;
        /// <summary>
        /// Built once in OnCreateView and indexed by tab position, matching titles element for
        /// element.
        /// </summary>
        private Fragment[] fragments;
        private string[] titles;
        public enum CancelOrRescheduled { CANCELLED_TRAINS, RESCHEDULED_TRAINS }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.appCompatActivity = (AppCompatActivity)context;
            this.context = context;
        }

        public static Fragment newInstance(Bundle bundle)
        {
            CancelledTrainsBase fragment = new CancelledTrainsBase();
            if (bundle != null)
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view and its pager are built only once per instance and reused on later
            // OnCreateView calls.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_trains_cancelled_base, container, false);

                toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                Bundle args = Arguments;
                if (args != null)
                {
                    // The argument holds the enum as Newtonsoft serializes it by default, as its
                    // number: the text 1 gives RESCHEDULED_TRAINS and 0 gives CANCELLED_TRAINS.
                    this.cancelOrRescheduled = JsonConvert.DeserializeObject<CancelOrRescheduled>(args.GetString("cancelOrRescheduled"));

                    if (toolbar != null)
                    {
                        toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor("#125073"));
                        // Makes the activity's toolbar the action bar so the title and up button
                        // set below apply to it.
                        appCompatActivity.SetSupportActionBar(toolbar);
                        this.actionBar = appCompatActivity.SupportActionBar;
                        if (cancelOrRescheduled == CancelOrRescheduled.CANCELLED_TRAINS)
                            this.actionBar.Title = MainActivity.Current.GetString(Resource.String.trains_cancelled);
                        else
                            this.actionBar.Title = MainActivity.Current.GetString(Resource.String.trains_rescheduled_diverted);

                        this.actionBar.SetDisplayHomeAsUpEnabled(true);
                    }

                    switch (cancelOrRescheduled)
                    {
                        case CancelOrRescheduled.CANCELLED_TRAINS:

                            // Each cancelled tab gets its TrainType in the same serialized form
                            // under the TrainType key: FULLY_CANCELLED for the first tab and
                            // PARTIALLY_CANCELLED for the second.
                            Bundle bundle1 = new Bundle();
                            string cancelledType = JsonConvert.SerializeObject(CancelledTrains.TrainType.FULLY_CANCELLED);
                            bundle1.PutString("TrainType", cancelledType);

                            Bundle bundle2 = new Bundle();
                            string partiallyCancelled = JsonConvert.SerializeObject(CancelledTrains.TrainType.PARTIALLY_CANCELLED);
                            bundle2.PutString("TrainType", partiallyCancelled);

                            fragments = new Fragment[] { CancelledTrains.newInstance(bundle1), PartiallyCancelled.newInstance(bundle2) };
                            titles = new string[] { Resources.GetString(Resource.String.fully_cancelled_trains), Resources.GetString(Resource.String.partially_cancelled_trains) };
                            break;
                        case CancelOrRescheduled.RESCHEDULED_TRAINS:
                            // The rescheduled and diverted pair gets no arguments.
                            fragments = new Fragment[] { TrainsRescheduled.newInstance(null), TrainsDiverted.newInstance(null) };
                            titles = new string[] { Resources.GetString(Resource.String.rescheduled_trains), Resources.GetString(Resource.String.diverted_trains) };
                            break;

                    }


                    viewPager = fragmentView.FindViewById<ViewPager>(Resource.Id.container);
                    // ChildFragmentManager keeps the tab fragments owned by this fragment rather
                    // than by the activity.
                    viewPager.Adapter = new CancelTrainsAdapter(ChildFragmentManager, fragments, titles);
                    viewPager.AddOnPageChangeListener(this);

                    tablayout = fragmentView.FindViewById<TabLayout>(Resource.Id.tabslayout);
                    // Tab labels come from the adapter's page titles, which are lower-cased there.
                    tablayout.SetupWithViewPager(viewPager);
                }
                else
                {
                    // Without arguments no pager is built, and the view is detached from any
                    // parent before being returned.
                    var parent = (ViewGroup)fragmentView.Parent;
                    if (parent != null)
                        parent.RemoveView(fragmentView);
                }
            }

            return fragmentView;
        }

        /// <summary>
        /// Hides the keyboard, which a child tab's search field can leave open, using this
        /// fragment's window token while View is still set.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                if (View != null)
                {
                    var imm = (InputMethodManager)appCompatActivity.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            if (position == 1)
            {
                if (fragments[1].GetType() == typeof(TrainsDiverted))
                {
                    fragments[1].OnResume();
                }else if (fragments[1].GetType() == typeof(PartiallyCancelled))
                {
                    fragments[1].OnResume();
                }
            }
        }

        Pair AddRescheduledDivertedTrains()
        {
            var fragments = new Fragment[] { TrainsRescheduled.newInstance(null), TrainsDiverted.newInstance(null) };
            var titles = new string[] { Resources.GetString(Resource.String.rescheduled_trains), Resources.GetString(Resource.String.diverted_trains) };
            return new Pair(fragments, titles);
        }
    }

    /// <summary>
    /// Returns the same prebuilt fragment instance for each position instead of creating one, so
    /// Count and the titles follow the arrays passed in.
    /// </summary>
    public class CancelTrainsAdapter : FragmentPagerAdapter
    {
        private Fragment[] fragments;
        private string[] titles;
        public CancelTrainsAdapter(FragmentManager fm, Fragment[] fragments, string[] titles) : base(fm)
        {
            this.fragments = fragments;
            this.titles = titles;
        }
        public override int Count => fragments.Length;

        public override Fragment GetItem(int position)
        {
            return fragments[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles are lower-cased before display, and a null titles array falls back to the
            // base title.
            return titles != null ? new Java.Lang.String(titles[position].ToLower()) : base.GetPageTitleFormatted(position);
        }
    }
}
