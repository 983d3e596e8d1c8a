/*
 * Shows a scrolling list in which each row pairs an entry of one string array resource with the
 * entry at the same index in a second one. The fragment keeps the Context it is attached to and
 * hands it to AbbreVationsAdapter when the view is inflated. The adapter reads both arrays once
 * and fills recycled rows by position. Tapping the back icon returns through MainActivity.goBack
 * on the UI thread.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App.Job;
using Android.Support.V7.App;
using Android.Content;
using System;
using Android.Support.V7.Widget;
using RailApp.Helpers;
using Android.Graphics.Drawables;
using RailApp.Droid.Fragments.Utility;
using Newtonsoft.Json;
using Android.Preferences;
using Java.Util;
using Android.Gms.Location;
using Android.Locations;
using Android.Gms.Common.Apis;
using Android.OS.Storage;
using Square.Picasso;
using RailApp.Services;
using Android.Gms.Ads;

namespace RailApp.Droid.Fragments.PNR
{
    public class AbbreviationsSELROVEX : Android.Support.V4.App.Fragment, View.IOnClickListener
    {
        /// <summary>
        /// Set in OnAttach, which the fragment lifecycle runs before OnCreateView, so the adapter
        /// built there gets a non-null Context.
        /// </summary>
        private Context context;
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        /// <summary>
        /// The bundle is attached only when one is given. This screen reads no arguments itself, so
        /// a null bundle changes nothing.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var f = new AbbreviationsSELROVEX();
            if (bundle != null)
            {
                f.Arguments = bundle;
            }
            return f;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Bundle savedInstanceState)
        {

            var view = inflater.Inflate(Resource.Layout.layout_abbreviations, container, false);
            // The fragment is its own click listener, and OnClick tells views apart by their Id.
            var all_abbreivations = view.FindViewById<ImageView>(Resource.Id.iv_go_back);
            all_abbreivations.SetOnClickListener(this);

            var abbreVation_list_View = view.FindViewById<ListView>(Resource.Id.simpleListView_abbrevations);
            abbreVation_list_View.Adapter = new AbbreVationsAdapter(context);
            return view;
        }

        /// <summary>
        /// Only the back icon is registered, so any other id falls through with no effect.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.iv_go_back)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBack(MainActivity.Current); });
            }
        }
    }

    /// <summary>
    /// Rows come from two parallel string arrays: row i shows items[i] and codes[i]. Both resources
    /// must list their entries in the same order. Count comes from items alone, so codes must be at
    /// least as long as items.
    /// </summary>
    class AbbreVationsAdapter : BaseAdapter
    {
        private Context context;
        private LayoutInflater inflater;
        private String[] items;
        private String[] codes;

        public AbbreVationsAdapter(Context context)
        {
            this.context = context;
            inflater = LayoutInflater.From(context);
            items = context.Resources.GetStringArray(RailApp.Droid.Resource.Array.abbrivationMerge);
            codes = context.Resources.GetStringArray(RailApp.Droid.Resource.Array.codeMerge);
        }


        public override int Count
        {

            get
            {
                return items.Length;
            }
        }

        /// <summary>
        /// The list only displays text, so no item object or stable id is provided; callers get
        /// null and 0.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }


        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            Android.Views.View v;
            // A row handed back by the ListView is reused, and a new row is inflated only when
            // there is none. Either way both TextViews are rewritten, so a recycled row never
            // keeps stale text.
            if (convertView == null)
            {
                v = inflater.Inflate(Resource.Layout.abbreviation_grid_items, null);

            } else
            {
                v = convertView;
            }
            TextView text = v.FindViewById<TextView>(Resource.Id.tv_abbrivation);
            TextView text2 = v.FindViewById<TextView>(Resource.Id.tv_code);

            text.Text = items[position];
            text2.Text = codes[position];
            return v;
        }

    }
}
