/*
 * Feeds a ListView of guide menu rows, each showing the icon and the title found at the same index
 * in two parallel arrays. A recycled row is reused when the list offers one.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace RailApp.Droid.Fragments.Guide
{
    public class MoreListAdapter  : BaseAdapter
    {
        Context context;
        /// <summary>
        /// Drawable resource ids, read in step with title. This array must be at least as long as
        /// title, because Count is taken from title alone.
        /// </summary>
        int[] id;
        string[] title;

        public MoreListAdapter(Context context,int[] id,string[] title)
        {
            this.context = context;
            this.title = title;
            this.id = id;
        }

        public override int Count
        {
            get
            {
                return title.Length;
            }
        }

        /// <summary>
        /// Rows carry no item object and no stable id, so callers must look up the arrays by
        /// position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;

            // A new row is inflated only when there is no recycled view to refill.
            if (convertView == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.moreframent_list_model, parent, false);
            }
            else
                view = convertView;

            ImageView icon = (ImageView)view.FindViewById(Resource.Id.Icon);
            TextView TitleNameTextView = (TextView)view.FindViewById(Resource.Id.MoreTitleName);


            icon.SetImageResource(id[position]);
            TitleNameTextView.Text = title[position];

            return view;
        }
    }
}
