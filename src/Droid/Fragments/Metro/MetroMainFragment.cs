/*
 * Shows the grid of metro cities and opens the search tabs for the chosen one. OnCreateView builds
 * a three-column grid with MetroMainAdapter and registers the fragment as its click listener.
 * OnItemClicked turns the tapped position into a MetroType code and passes it as the metroType
 * argument to FindMetroTabsFragment. The position order follows the names and icons in the
 * adapter, not the numeric order of MetroType.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

namespace RailApp.Droid.Fragments.Metro
{
    public class MetroMainFragment : Android.Support.V4.App.Fragment, MetroMainAdapter.IOnRecyclerItemClick
    {
        AppCompatActivity activity;
        View fragmentView;
        RecyclerView metroMainListingRecycleView;
        MetroMainAdapter metroAdapter;

        //**Metro type list**//
        public enum MetroType{
         /// <summary>
         /// These numbers are the city codes passed on as metroType, and they do not match grid
         /// positions: position 1 sends MUMBAI = 6 and position 4 sends BANGLORE = 2.
         /// </summary>
         DELHI = 1 ,
         BANGLORE = 2 ,
         JAIPUR = 3 ,
         CHENNAI = 4 ,
         KOLKATA = 5 ,
         MUMBAI = 6 ,
         HYDERABAD = 7 ,
         KOCHI = 8 ,
         LUCKNOW = 9 ,
         PUNE = 10
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            activity = (AppCompatActivity)context;
        }

        //passing Bundle to Activity
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MetroMainFragment fragment = new MetroMainFragment();
            // The check tests the fragment, not the bundle, so Arguments is always assigned, to
            // null when no bundle is given.
            if ((fragment != null))
                fragment.Arguments = bundle;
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
                fragmentView = inflater.Inflate(Resource.Layout.metro_main, null);
                metroMainListingRecycleView = (RecyclerView)fragmentView.FindViewById(Resource.Id.recyclerview_list);
            }

            // Rebuilt on every OnCreateView, so a returning fragment gets a new layout manager and
            // adapter on its reused recycler.
            metroMainListingRecycleView.SetLayoutManager(new GridLayoutManager(MainActivity.Current, 3));
            metroAdapter = new MetroMainAdapter(MainActivity.Current);
            metroMainListingRecycleView.SetAdapter(metroAdapter);
            // The adapter forwards every cell tap to this listener, so it is registered as soon as
            // the adapter exists.
            metroAdapter.SetOnRecyclerItemClickListener(this);

            return fragmentView;
        }

        /// <summary>
        /// position is the grid index from MetroMainAdapter, and each case must match the order of
        /// the metro_names array and the adapter's icons. A position outside 0 to 9 matches no
        /// case, and nothing happens.
        /// </summary>
        public void OnItemClicked(int position)
        {
            Bundle bundle = new Bundle();
            //**navigating to fragments on clicking the items from the list**//
            //**Add more cases according to the metro cities added**//
            switch (position)
            {
                // Each case puts one city code in a new bundle and replaces the screen with
                // FindMetroTabsFragment on the UI thread; position 0 sends 1 (DELHI).
                case 0:
                    bundle.PutInt("metroType",(int)MetroType.DELHI);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 1:
                    bundle.PutInt("metroType",(int)MetroType.MUMBAI);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 2:
                    bundle.PutInt("metroType",(int)MetroType.KOLKATA);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 3:
                    bundle.PutInt("metroType",(int)MetroType.CHENNAI);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 4:
                    bundle.PutInt("metroType",(int)MetroType.BANGLORE);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 5:
                    bundle.PutInt("metroType",(int)MetroType.JAIPUR);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 6:
                    bundle.PutInt("metroType",(int)MetroType.HYDERABAD);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 7:
                    bundle.PutInt("metroType",(int)MetroType.KOCHI);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                case 8:
                    bundle.PutInt("metroType",(int)MetroType.LUCKNOW);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
                // Last listed city. A new city needs its own case here, a MetroType value, and a
                // name and an icon at the same position.
                case 9:
                    bundle.PutInt("metroType",(int)MetroType.PUNE);
                    MainActivity.Current.RunOnUiThread(() =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, FindMetroTabsFragment.newInstance(bundle));
                    });
                    break;
            }
        }
    }
}
