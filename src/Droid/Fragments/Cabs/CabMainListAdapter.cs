/*
 * Builds a three-row menu of cab services for a RecyclerView. When a row is tapped, it opens
 * CabsTabFragment with a bundle naming the chosen cab type. The constructor copies the first three
 * titles and images from NativeHelper into CabsItemDetail rows. OnCreateViewHolder inflates each
 * row and gives it a MyView holder that owns the click handler, and OnBindViewHolder fills title
 * and image by position. The cab type that is sent depends only on the row's layout position, so
 * the row order must match the switch in MyView.bindSelection.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using Square.Picasso;
using System;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.Cabs
{
    public class CabMainListAdapter : RecyclerView.Adapter
    {
        Android.Content.Context context;
        List<CabsItemDetail> cabsItems;
        string[] backgroundColors;

        /// <summary>
        /// Appends the title and image that share this index in the two NativeHelper collections.
        /// Both must hold at least index + 1 entries, or the indexing throws.
        /// </summary>
        public void setHomeTabs(int index)
        {
            cabsItems.Add(new CabsItemDetail
            {
                ItemTitle = SelectionString[index],
                ItemImage = SelectionImage[index]
            });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so both collections are already
        /// filled when the constructor calls setHomeTabs.
        /// </summary>
        List<string> SelectionString = new List<string>(NativeHelper.CabsSelectionString());
        int[] SelectionImage = NativeHelper.CabsSelectionImage();

        public CabMainListAdapter(Android.Content.Context context)
        {
            this.context = context;
            cabsItems = new List<CabsItemDetail>();

            // Fixed at three rows to match the three cases handled in MyView.bindSelection. A
            // fourth row would open nothing when tapped.
            for (int i=0; i<3; i++)
            {
                setHomeTabs(i);
            }
        }

        public override int ItemCount
        {
            get { return cabsItems.Count; }
        }

        public Func<object, object, object> ItemClick { get; internal set; }

        public override long GetItemId(int position)
        {
            return base.GetItemId(position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast always succeeds because OnCreateViewHolder only ever creates MyView
            // holders.
            MyView view = holder as MyView;
            view.SubTtitle.Text = cabsItems[position].ItemTitle;
            view.ImageView.SetImageResource(cabsItems[position].ItemImage);
        }

        public override RecyclerView.ViewHolder
            OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(context).
                        Inflate(Resource.Layout.cabs_tab_container, parent, false);

            TextView subTtitle = itemView.FindViewById<TextView>(Resource.Id.subTtitle);
            ImageView imageView= itemView.FindViewById<ImageView>(Resource.Id.allImage);

            // The click handler is attached in the holder's constructor, once per created holder
            // rather than once per bind. Recycled rows therefore never gain extra handlers.
            MyView vh = new MyView(itemView, SelectionString)
            {
                ImageView = imageView,
                SubTtitle = subTtitle
            };
            return vh;
        }

        public class MyView : RecyclerView.ViewHolder

        {
            List<string> Selection;

            public View Mainview { get; set; }
            public ImageView ImageView { get; set; }
            public TextView SubTtitle { get; set; }

            private int position { get; set; }

            public MyView(View view, List<string> selection) : base(view)
            {
                Mainview = view;
                Selection = selection;
                Mainview.Click += bindSelection;

            }

            void bindSelection(object sender, EventArgs e)
            {
                try
                {
                    Bundle bundle = new Bundle();

                    // LayoutPosition is read at click time, so a recycled holder maps to the row
                    // it currently shows. Positions 0, 1 and 2 each put a different "cabsType"
                    // string in the bundle. Position 2 sends the combined value that
                    // CabsTabFragment compares against.
                    switch (LayoutPosition)
                    {
                        case 0:
                            // The fragment switch is posted to the activity's UI thread, and the
                            // final true argument is passed through to MainActivity.bringFragment.
                            bundle.PutString("cabsType", "Ola");
                            ((MainActivity)MainActivity.Current).RunOnUiThread(() => 
                            {

                                MainActivity.bringFragment(MainActivity.Current,
                            CabsTabFragment.newInstance(bundle),
                            true);
                            });
                            break;

                        case 1:
                            bundle.PutString("cabsType", "Uber");

                            ((MainActivity)MainActivity.Current).RunOnUiThread(() =>
                            {

                                MainActivity.bringFragment(MainActivity.Current,
                            CabsTabFragment.newInstance(bundle),
                            true);
                            });
                            break;

                        case 2:
                            bundle.PutString("cabsType", "Ola & Uber");

                            ((MainActivity)MainActivity.Current).RunOnUiThread(() =>
                            {

                                MainActivity.bringFragment(MainActivity.Current,
                            CabsTabFragment.newInstance(bundle),
                            true);
                            });
                            break;
                    }
                }
                catch (System.Exception)
                {

                }

            }

        }
    }
}
