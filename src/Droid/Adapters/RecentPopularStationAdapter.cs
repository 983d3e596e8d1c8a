/*
 * Rows of the recent and popular lists in the station search dialog. Each entry is the dialog's
 * row string "Name#CODE" and is drawn in a search_stn_layout row, name and code. A tap on a row
 * hands the row string back through IOnListItemClick.OnStationListClicked.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Adapters
{
    public class RecentPopularStationAdapter : BaseAdapter
    {
        private Context context;
        private List<string> items;
        private IOnListItemClick onListItemClick;

        public RecentPopularStationAdapter(Context context, List<string> items)
        {
            this.context = context;
            this.items = items;
        }

        public void SetRecentItemClicked(IOnListItemClick onListItemClick)
        {
            this.onListItemClick = onListItemClick;
        }

        public override int Count
        {
            get { return items.Count; }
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
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.search_stn_layout, parent, false);
            TextView stationName = convertView.FindViewById<TextView>(Resource.Id.stn_name);
            TextView stationCode = convertView.FindViewById<TextView>(Resource.Id.stn_code);

            string item = items[position];
            string[] parts = item.Split('#');
            stationName.Text = parts[0];
            stationCode.Text = parts.Length > 1 ? parts[1] : "";

            convertView.Click += (sender, e) =>
            {
                onListItemClick?.OnStationListClicked(item);
            };
            return convertView;
        }

        /// <summary>
        /// Implemented by the station search dialog; receives the row string unchanged.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnStationListClicked(string data);
        }
    }
}
