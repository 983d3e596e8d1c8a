/*
 * Station suggestions for the text typed in the station search dialog. Its filter asks
 * Process.Data for the matching stations (mode 21 for a source station, 22 for a destination) and
 * turns each one into the dialog's row string "Name#CODE", with " - " in the name closed up to "-"
 * as the popular list does. Rows show the name and the code; a tap on a row hands the row string
 * to the IOnListItemClick listener.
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
    public class StationNameCodeAdapter : BaseAdapter, IFilterable
    {
        private Context context;
        /// <summary>
        /// Process.Data mode the filter asks: 21 looks up source stations, 22 destinations.
        /// </summary>
        private int mode;
        private string[] items = new string[0];
        private StationFilter filter;
        private IOnListItemClick onListItemClick;

        public StationNameCodeAdapter(Context context, bool sourceStation)
        {
            this.context = context;
            this.mode = sourceStation ? 21 : 22;
        }

        public void SetListItemClicked(IOnListItemClick onListItemClick)
        {
            this.onListItemClick = onListItemClick;
        }

        public override int Count
        {
            get { return items.Length; }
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
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.autocompleteListItem, parent, false);
            TextView txtStationCode = convertView.FindViewById<TextView>(Resource.Id.txtStationCode);
            TextView txtName = convertView.FindViewById<TextView>(Resource.Id.txtName);

            string item = items[position];
            string[] parts = item.Split('#');
            txtName.Text = parts[0];
            txtStationCode.Text = parts.Length > 1 ? parts[1] : "";

            convertView.Click += (sender, e) =>
            {
                onListItemClick?.OnListItemClicked(item);
            };
            return convertView;
        }

        public Filter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new StationFilter(this);
                }
                return filter;
            }
        }

        /// <summary>
        /// Looks the typed text up through Process.Data; an empty text or a reply that is not a
        /// station list gives no suggestions.
        /// </summary>
        private class StationFilter : Filter
        {
            private StationNameCodeAdapter adapter;

            public StationFilter(StationNameCodeAdapter adapter)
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
                        string reply = RailApp.Helpers.Process.Data(adapter.mode, text);
                        if (NativeHelper.IsJson(reply))
                        {
                            var stations = JsonConvert.DeserializeObject<List<RailwayStations>>(reply);
                            if (stations != null)
                            {
                                foreach (var x in stations)
                                {
                                    found.Add(x.StationName.Replace(" - ", "-") + "#" + x.StationCode);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("StationNameCodeAdapter PerformFiltering", ex);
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

        /// <summary>
        /// Receives the row string of a tapped suggestion.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnListItemClicked(string data);
        }
    }
}
