/*
 * Train suggestions for a typed train number or name. The search dialog's list and the filter
 * screen's autocomplete field both use it. Its filter asks Process.Data for the matching trains
 * (mode 65, the local train list, or mode 151) and turns each one into the row string the search
 * dialog passes around, "Name-Starts-Ends#Number#Source#Destination#RunsOn". Rows show the number
 * and the name. A tap on a row writes "Number Name" into the autocomplete field when there is one,
 * and hands the row string to the IOnListItemClick listener when one is set.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;

namespace RailApp.Droid.Adapters
{
    public class TrainNameNumAdapter : BaseAdapter, IFilterable
    {
        private Context context;
        /// <summary>
        /// Process.Data mode the filter asks: 65 reads the local train list, 151 the train filter.
        /// </summary>
        private int mode;
        private ClearableAutoCompleteTextView autoText;
        private string[] items = new string[0];
        private TrainFilter filter;
        private IOnListItemClick onListItemClick;

        /// <summary>
        /// With localSearch the suggestions come from the local train list (mode 65), otherwise
        /// from mode 151.
        /// </summary>
        public TrainNameNumAdapter(Context context, bool localSearch)
        {
            this.context = context;
            this.mode = localSearch ? 65 : 151;
        }

        /// <summary>
        /// Adapter of an autocomplete field: suggestions come from mode 151, as the filter screen
        /// asks, and a picked row writes "Number Name" into the field.
        /// </summary>
        internal TrainNameNumAdapter(Context context, ClearableAutoCompleteTextView autoText)
        {
            this.context = context;
            this.autoText = autoText;
            this.mode = 151;
        }

        public void SetListItemClicked(IOnListItemClick onListItemClick)
        {
            this.onListItemClick = onListItemClick;
        }

        public override int Count
        {
            get { return items.Length; }
        }

        /// <summary>
        /// The field text "Number Name" for an autocomplete field, the row string otherwise.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return autoText != null ? FieldText(items[position]) : items[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.auto_text_row, parent, false);
            TextView tcode = convertView.FindViewById<TextView>(Resource.Id.tvcode);
            TextView tname = convertView.FindViewById<TextView>(Resource.Id.tvName);

            string item = items[position];
            tcode.Text = TrainNumber(item);
            tname.Text = TrainName(item);

            convertView.Click += (sender, e) =>
            {
                if (autoText != null)
                {
                    autoText.Text = FieldText(item);
                }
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
                    filter = new TrainFilter(this);
                }
                return filter;
            }
        }

        private static string TrainNumber(string item)
        {
            string[] parts = item.Split('#');
            return parts.Length > 1 ? parts[1] : "";
        }

        private static string TrainName(string item)
        {
            return item.Split('#')[0].Split('-')[0];
        }

        private static string FieldText(string item)
        {
            return TrainNumber(item) + " " + TrainName(item);
        }

        /// <summary>
        /// Looks the typed text up through Process.Data; an empty text, an empty reply or one that
        /// is not a train list gives no suggestions.
        /// </summary>
        private class TrainFilter : Filter
        {
            private TrainNameNumAdapter adapter;

            public TrainFilter(TrainNameNumAdapter adapter)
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
                            var trains = JsonConvert.DeserializeObject<List<Rail_TrainList>>(reply);
                            if (trains != null)
                            {
                                foreach (var x in trains)
                                {
                                    found.Add(x.TrainName + "-" + x.Starts + "-" + x.Ends + "#" + x.TrainNo + "#" + x.SourceStationCode + "#" + x.DestinationStationCode + "#" + x.RunsOn);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        NativeHelper.LogException("TrainNameNumAdapter PerformFiltering", ex);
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
