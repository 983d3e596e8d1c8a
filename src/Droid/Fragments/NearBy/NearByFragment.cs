/*
 * Shows the category grid. OnViewCreated hides the shared progress spinner, then builds a
 * three-column RecyclerView over the list from NativeHelper.NearByData and hands it to
 * NearByAdapter, which also handles taps. The grid is built only when MainActivity.Current's
 * content frame exists and already has a last child.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using System;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.NearBy
{
    public class NearByFragment : Fragment
    {
        RecyclerView recyclerview;
        RecyclerView.Adapter recyclerview_adapter;
        Android.Views.View viewx;
        /// <summary>
        /// Set by casting the context in OnAttach, so the host must be an AppCompatActivity or the
        /// cast throws.
        /// </summary>
        AppCompatActivity appCompatActivity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            appCompatActivity = (AppCompatActivity)context;
        }

        public static Fragment newInstance(Bundle bundle)
        {
            var newFragment = new NearByFragment();
            if (bundle != null)
            {
                newFragment.Arguments = bundle;
            }
            return newFragment as Fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.nearbyrecyclerfragmentlayout, container, false); ;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            try
            {
                View progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress);
                // Hidden at once because the category list comes back synchronously from
                // NativeHelper.NearByData, with nothing left to wait for.
                progressBar.Visibility = ViewStates.Gone;
                viewx = view;

                var refreshLogout = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.flContent);
                if (refreshLogout != null)
                {
                    // If the frame is missing or empty, the recycler view gets no adapter and the
                    // screen stays blank; an exception from any step is logged by the catch.
                    if (refreshLogout.ChildCount>0&&refreshLogout.GetChildAt(refreshLogout.ChildCount - 1)!= null)
                    {
                        recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
                        // Three columns: nine categories, for example, fill three rows of three.
                        recyclerview.SetLayoutManager(new GridLayoutManager(MainActivity.Current, 3));
                        List<RailApp.Services.NearByObject> nearby = NativeHelper.NearByData();
                        recyclerview_adapter = new NearByAdapter(nearby, this.Context);
                        recyclerview.SetAdapter(recyclerview_adapter);
                    }
                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("Error", ex);
            }
        }
    }
}
