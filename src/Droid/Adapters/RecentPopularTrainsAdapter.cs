/*
 * Rows of the recent and popular lists in the train search dialog. Each entry is the dialog's row
 * string "Name-Starts-Ends#Number#Source#Destination#RunsOn" and is drawn in a popular_trains row:
 * start station, number and name, end station. The adapter is its own click handling: a tap on a
 * row hands the whole row string back through IOnListItemClick, as a popular pick when the row
 * sits in the popularList view and as a recent pick otherwise.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Adapters
{
    public class RecentPopularTrainsAdapter : BaseAdapter
    {
        private Context context;
        private List<string> items;
        private IOnListItemClick onListItemClick;

        public RecentPopularTrainsAdapter(Context context, List<string> items)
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
            convertView = LayoutInflater.From(context).Inflate(Resource.Layout.popular_trains, parent, false);
            TextView source = convertView.FindViewById<TextView>(Resource.Id.popular_departure);
            TextView trainName = convertView.FindViewById<TextView>(Resource.Id.popular_source);
            TextView destination = convertView.FindViewById<TextView>(Resource.Id.popular_arrival);

            string item = items[position];
            // "Name-Starts-Ends#Number#..." : the part before the first '#' holds name, start and
            // end joined by '-', the second part the number.
            string[] parts = item.Split('#');
            string[] names = parts[0].Split('-');
            trainName.Text = (parts.Length > 1 ? parts[1] + " " : "") + names[0];
            source.Text = names.Length > 1 ? names[1] : "";
            destination.Text = names.Length > 2 ? names[2] : "";

            bool popular = parent != null && parent.Id == Resource.Id.popularList;
            convertView.Click += (sender, e) =>
            {
                if (onListItemClick == null)
                {
                    return;
                }
                if (popular)
                {
                    onListItemClick.OnPopularItemClicked(item);
                }
                else
                {
                    onListItemClick.OnRecentItemClicked(item);
                }
            };
            return convertView;
        }

        /// <summary>
        /// Implemented by the train search dialog; both calls carry the row string unchanged.
        /// </summary>
        public interface IOnListItemClick
        {
            void OnRecentItemClicked(string data);
            void OnPopularItemClicked(string data);
        }
    }
}
