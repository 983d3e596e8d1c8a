/*
 * Supplies station suggestions to an AutoCompleteTextView through a BaseAdapter and a prefix
 * filter. SearchAdapter shows the string array in OriginalItems. Its Filter property creates
 * ArrayFilterr once and gives it the array present at that moment. ArrayFilterr keeps names that
 * start with the typed text, ignoring case, and PublishResults writes the result back into the
 * adapter's OriginalItems. Later filtering still starts from the array captured when the filter
 * was created.
 */
using System;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Fragments.routePlanner
{
    public class SearchAdapter : BaseAdapter, IFilterable
    {
        public string[] OriginalItems { get { return items; } set { items = value; } }
        private string[] items;
        ArrayFilterr filterr;
        private Android.Content.Context context;

        public SearchAdapter(Android.Content.Context context)
        {
            this.context = context;
        }
        public override int Count
        {
            get
            {
                return items.Length;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return items[position];
        }


        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call and convertView is not reused. The code field is
            // always hidden, so only the name shows.
            convertView = Android.Views.View.Inflate(context, Resource.Layout.search_stn_layout, null);
            var name = convertView.FindViewById<TextView>(Resource.Id.stn_name);
            var code = convertView.FindViewById<TextView>(Resource.Id.stn_code);
            code.Visibility = ViewStates.Gone;
            // Null entries hide the name text instead of showing it.
            if (items[position] != null)
            {
                name.Text = items[position];
            }
            else
            {
                name.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        public Android.Widget.Filter Filter { get {
                if (filterr == null)
                {
                    filterr = new ArrayFilterr();
                    filterr.OriginalData = this.OriginalItems;
                    filterr.SAdapter = this;
                }
                return filterr;
            } }
    }
    public class ArrayFilterr : Android.Widget.Filter
    {

        private string[] originalData;
        public string[] OriginalData
        {
            get
            {
                return originalData;
            }
            set { originalData = value; }
        }

        SearchAdapter adapter;
        public SearchAdapter SAdapter
        {
            get
            {
                return adapter;
            }
            set
            {
                adapter = value;
            }
        }

        protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
        {
            FilterResults results = new FilterResults();
            if (constraint == null || constraint.Length() == 0)
            {
                results.Values = OriginalData;
                results.Count = OriginalData.Length;
            }
            else
            {
                // The result array holds only the matches, in their original order. E.g. filtering
                // ["Pune","Patna","Delhi"] by "pa" gives ["Patna"].
                string[] items = new string[originalData.Length];
                int i = 0;
                foreach (var item in originalData)
                {
                    if (item.ToUpperInvariant().StartsWith(constraint.ToString().ToUpperInvariant()))
                    {
                        items[i] = item;
                        i++;
                    }
                   
                }
                Array.Resize(ref items, i);
                results.Values = items;


                // Count is the number of matches, so it is zero when nothing matches.
                results.Count = items.Length;
            }

            return results;
        }

        protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
        {
            // A zero count invalidates the list. Otherwise the filtered array replaces the
            // adapter's items and the list redraws.
            if (results.Count == 0)
            {
                SAdapter.NotifyDataSetInvalidated();
            }
            else
            {
                SAdapter.OriginalItems = (string[])results.Values;
                SAdapter.NotifyDataSetChanged();
            }
        }
    }
}
