/*
 * Metro station suggestions for the text typed in the metro station dialog. Its filter asks
 * Process.Data (mode 214) for the stations of the adapter's metro type whose names contain the
 * text, names starting with it first. Rows show the station name and its code in a locationitem
 * row, like the dialog's full list; GetItem gives the station name, which the dialog hands on when
 * a row is picked.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;

namespace RailApp.Droid.Adapters
{
    public class MetroStationAdapter : BaseAdapter, IFilterable
    {
        private Context context;
        private int metroType;
        /// <summary>
        /// "Station#Code" per suggestion.
        /// </summary>
        private string[] items = new string[0];
        private MetroStationFilter filter;

        public MetroStationAdapter(Context context, int metroType)
        {
            this.context = context;
            this.metroType = metroType;
        }

        public override int Count
        {
            get { return items.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return items[position].Split('#')[0];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            convertView = View.Inflate(context, Resource.Layout.locationitem, null);
            TextView stationName = convertView.FindViewById<TextView>(Resource.Id.dailectLocationName);
            TextView stationCode = convertView.FindViewById<TextView>(Resource.Id.dailectLocationType);

            string[] parts = items[position].Split('#');
            stationName.Text = parts[0];
            stationCode.Text = parts.Length > 1 ? parts[1] : "";
            return convertView;
        }

        public Filter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new MetroStationFilter(this);
                }
                return filter;
            }
        }

        /// <summary>
        /// Sends MetroSearchHistory{MetroType, StationFrom = text} with mode 214; an empty text or
        /// a reply that is not a station list gives no suggestions.
        /// </summary>
        private class MetroStationFilter : Filter
        {
            private MetroStationAdapter adapter;

            public MetroStationFilter(MetroStationAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults results = new FilterResults();
                List<string> found = new List<string>();
                string text = constraint == null ? "" : constraint.ToString().Trim();
                if (text.Length > 0)
                {
                    try
                    {
                        var metroSearchInfo = new MetroSearchHistory
                        {
                            MetroType = adapter.metroType,
                            StationFrom = text
                        };
                        string reply = RailApp.Helpers.Process.Data(214, JsonConvert.SerializeObject(metroSearchInfo));
                        if (NativeHelper.IsJson(reply))
                        {
                            var stations = JsonConvert.DeserializeObject<List<Rail_MetroList>>(reply);
                            if (stations != null)
                            {
                                foreach (var x in stations)
                                {
                                    found.Add(x.Station + "#" + x.Code);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("MetroStationAdapter PerformFiltering", ex);
                    }
                }
                string[] values = found.ToArray();
                results.Values = values;
                results.Count = values.Length;
                return results;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                adapter.items = results.Values == null ? new string[0] : (string[])results.Values;
                adapter.NotifyDataSetChanged();
            }
        }
    }
}
