/*
 * Shows the grid of cab choices. The view is inflated once, and a RecyclerView with a
 * GridLayoutManager hosts a CabMainListAdapter built on MainActivity.Current. OnAttach must run
 * before OnCreateView, because the column count and the layout manager use the context it stores.
 */
using System.Net.Http;

using Android.App;
using Android.Content;
using Android.Locations;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V7.App;

using RailApp.Helpers;
using RailApp.Droid.Fragments.Utility;
using RailApp.Services;

namespace RailApp.Droid.Fragments.Cabs
{
    public class CabsMainFragment : Android.Support.V4.App.Fragment
    {
        private AppCompatActivity activity;
        private View fragmentView;
        private LinearLayout olaMainView;
        private LinearLayout uberMainView;
        LinearLayout olaUberMainView;
        private RecyclerView recyclerView;
        private CabMainListAdapter cabMainListAdapter;
        Context context;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The host must be an AppCompatActivity, or this cast throws.
            activity = (AppCompatActivity)context;
            this.context = context;
        }
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            CabsMainFragment fragment = new CabsMainFragment();
            if (fragment != null)
            {
                // Arguments is assigned even when bundle is null.
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }



        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (fragmentView == null)
            {
                // Kept in fragmentView, so a recreated view reuses the same grid and adapter.
                fragmentView = inflater.Inflate(Resource.Layout.cabsMain, null);

                recyclerView = fragmentView.FindViewById<RecyclerView>(Resource.Id.rvHome);
                // The column count comes from Constants.CalculateNoOfColumns for the attached
                // context.
                GridLayoutManager layoutManager = new GridLayoutManager(context, Constants.CalculateNoOfColumns(context));
                recyclerView.SetLayoutManager(layoutManager);
                cabMainListAdapter = new CabMainListAdapter(MainActivity.Current);
                recyclerView.SetAdapter(cabMainListAdapter);
            }

            return fragmentView;
        }
    }
}
